/*
 * Runs a multi-page dialog that lists cloud plant projects and opens the one the user picks. The
 * dialog view model owns four page view models and switches CurrentPage among them.
 * StartOpenProjectProcess checks entitlement, shows the filler page and starts a background
 * worker. That worker reads the A360 hubs and their projects, reads the plant projects for each
 * region, and groups them into a nested dictionary that it hands to the projects-list page. The
 * list page tells the host about its commands by raising PropertyChanged with the names
 * "MoveToNextScreen" and "HelpInvoked". On "MoveToNextScreen" a second worker fetches the chosen
 * project, and success ends with DialogResult set to true and CloseAction invoked. Failures lead
 * to the error page with resource strings, and the list page rebuilds its hub, A360 project and
 * plant project lists from the dictionary on every read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using Autodesk.Plant.Common.Exceptions;
using Autodesk.ProcessPower.P360.Data;
using PnIDModeler.Web;
using ClientApp = PnIDModeler.ClientApp;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
  /// <summary>
  /// Holds the page view models, the two workers and the values the view reads back (DialogResult,
  /// CloseAction, SelectedProject).
  /// </summary>
  public class P360OpenProjectDialogViewModel : P360OpenProjectViewModel
  {
    private P360OpenProject_ProjectsListViewModel _OpenProject_ProjectsListViewModel;
    private P360OpenProject_ProgressViewModel _OpenProject_ProgressViewModel;
    private P360OpenProject_FillerViewModel _OpenProject_FillerViewModel;
    private P360OpenProject_ErrorMessageViewModel _OpenProject_ErrorMessageViewModel;

    /// <summary>
    /// The first worker builds the hub and project listing, and the second opens the project chosen
    /// on the list page; their handlers are attached in the constructor.
    /// </summary>
    private BackgroundWorker workerA360ProjectsList = new BackgroundWorker();
    private BackgroundWorker workerA360OpenProject = new BackgroundWorker();
    /// <summary>
    /// Filled in the constructor in the order: projects list, progress, filler, error message.
    /// </summary>
    private ObservableCollection<P360OpenProjectViewModel> _Pages;
    private P360OpenProjectViewModel _CurrentPage;
    /// <summary>
    /// Nullable so the view can tell "not decided yet" (null) from a result; this class only ever
    /// assigns true.
    /// </summary>
    private bool? _DialogResult;

    public ObservableCollection<P360OpenProjectViewModel> Pages
    {
      get { return this._Pages; }
    }

    public P360OpenProjectViewModel CurrentPage
    {
      get { return this._CurrentPage; }
      set
      {
        this._CurrentPage = value;
        this.RaisePropertyChanged("CurrentPage");
      }
    }

    public bool? DialogResult
    {
      get { return this._DialogResult; }
      set
      {
        this._DialogResult = value;
        this.RaisePropertyChanged("DialogResult");
      }
    }

    /// <summary>
    /// Must be set by the view before a project is opened, because the open worker's success path
    /// invokes it without a null check.
    /// </summary>
    public Action CloseAction { get; set; }

    public PnIDModeler.CloudDocProject SelectedProject { get; set; }

    /// <summary>
    /// Starts true and nothing in this class clears it; when it is false, choosing a project shows
    /// the forbidden error page instead of opening the project.
    /// </summary>
    public bool HasPermissionToAssociatedProject { get; set; }

    /// <summary>
    /// Subscribes to the list and filler pages' PropertyChanged, which is how those pages pass
    /// their commands up to this class.
    /// </summary>
    public P360OpenProjectDialogViewModel()
    {
      HasPermissionToAssociatedProject = true;

      workerA360ProjectsList.DoWork += workerA360ProjectsList_DoWork;
      workerA360ProjectsList.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workerA360ProjectsList_RunWorkerCompleted);

      workerA360OpenProject.DoWork += workerA360OpenProject_DoWork;
      workerA360OpenProject.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workerA360OpenProject_RunWorkerCompleted);

      this._Pages = new ObservableCollection<P360OpenProjectViewModel>();

      this._OpenProject_ProjectsListViewModel = new P360OpenProject_ProjectsListViewModel();
      this._OpenProject_ProjectsListViewModel.PropertyChanged += new PropertyChangedEventHandler(projectSelectionProjectsListViewModel_PropertyChanged);
      this._Pages.Add(this._OpenProject_ProjectsListViewModel);

      this._OpenProject_ProgressViewModel = new P360OpenProject_ProgressViewModel();
      this._Pages.Add(this._OpenProject_ProgressViewModel);

      this._OpenProject_FillerViewModel = new P360OpenProject_FillerViewModel();
      this._OpenProject_FillerViewModel.PropertyChanged += new PropertyChangedEventHandler(projectSelectionFillerViewModel_PropertyChanged);
      this._Pages.Add(this._OpenProject_FillerViewModel);

      this._OpenProject_ErrorMessageViewModel = new P360OpenProject_ErrorMessageViewModel();
      this._Pages.Add(this._OpenProject_ErrorMessageViewModel);

      PnIDModeler.Web.ProjectsService.Instance = null;// we use this object as a per session object for optimisation of connection
    }

    /// <summary>
    /// The checks run in order: an error page already on screen stays put, then a missing
    /// entitlement shows its own error, and only then does the listing start. RunWorkerAsync throws
    /// InvalidOperationException if the listing worker is still busy.
    /// </summary>
    public void StartOpenProjectProcess()
    {
      if (this.CurrentPage != null && this.CurrentPage == this._OpenProject_ErrorMessageViewModel)
        return; // the error message has been displayed, don't override it

     if (!ClientApp.HostApp.HasEntitlement())
     {
       this._OpenProject_ErrorMessageViewModel.ErrType = P360OpenProject_ErrorMessageViewModel.ErrorType.NoC4REntitlement;
       this._OpenProject_ErrorMessageViewModel.ErrorHeading = PnIDModeler.Resources.ResourceMain.NoEntitlementTitle;
       this._OpenProject_ErrorMessageViewModel.ErrorDetail = PnIDModeler.Resources.ResourceMain.NoEntitlementDetail;
       this.CurrentPage = this._OpenProject_ErrorMessageViewModel;
       return;
     }

      this.CurrentPage = this._OpenProject_FillerViewModel;
      this.workerA360ProjectsList.RunWorkerAsync();
    }

    public override void MoveToNextScreen(object obj)
    {
    }

    public override void HelpInvoked(object obj)
    {
    }

    /// <summary>
    /// Looks only one level down, at InnerException. NotEntitled wins over Forbidden, and the
    /// send-failure text is matched as an exact, case-sensitive string. Any other exception yields
    /// its own Message.
    /// </summary>
    internal static string DocumentExceptionMessage(Exception ex, bool bA360Proj = false)
    {
      if (ex.InnerException is PlantException)
      {
        PlantException innerPlantEx = ex.InnerException as PlantException;
        if (innerPlantEx != null && innerPlantEx.InternalError == Autodesk.Plant.Common.Exceptions.PlantErrorCode.NotEntitled)
          return PnIDModeler.Resources.ResourceMain.NoC4PEntitlementDetail;

        if (innerPlantEx?.MajorError == System.Net.HttpStatusCode.Forbidden)
          return PnIDModeler.Resources.ResourceMain.IDS_OOPS_MORE_INFO_FORBIDDEN;
      }

      if (ex.Message == "An error occurred while sending the request.")
      {
        return PnIDModeler.Resources.ResourceMain.ErrorSendingRequest;
      }

      return ex.Message;
    }

    /// <summary>
    /// Runs after the open worker finishes. It restores the list page's panel and indicator first,
    /// so they come back in every outcome. Any error at all is shown as a permission problem,
    /// whatever its type.
    /// </summary>
    private void workerA360OpenProject_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      this._OpenProject_ProjectsListViewModel.OpeningProjectVisibility = Visibility.Hidden;
      this._OpenProject_ProjectsListViewModel.DockPanelIsEnabled = true;

      if (e.Error != null)
      {
        this._OpenProject_ErrorMessageViewModel.ErrType = P360OpenProject_ErrorMessageViewModel.ErrorType.NoPermission;
        this._OpenProject_ErrorMessageViewModel.ErrorHeading = PnIDModeler.Resources.ResourceMain.NoPermissionTitle;
        this._OpenProject_ErrorMessageViewModel.ErrorDetail = PnIDModeler.Resources.ResourceMain.NoPermissionDetail;
        this.CurrentPage = this._OpenProject_ErrorMessageViewModel;
        return;
      }

      if (e.Cancelled)
      {
        this.CurrentPage = this._OpenProject_ErrorMessageViewModel;
        this._OpenProject_ErrorMessageViewModel.ErrorHeading = PnIDModeler.Resources.ResourceMain.IDS_OPEN_PROJECT_CANCEL;
        this._OpenProject_ErrorMessageViewModel.ErrorDetail = PnIDModeler.Resources.ResourceMain.IDS_OPEN_PROJECT_CANCEL_MORE_INFO;
      }
      else
      {
        // On success the error page is loaded with the success text, and then the dialog closes
        // with DialogResult true.
        this.CurrentPage = this._OpenProject_ErrorMessageViewModel;
        this._OpenProject_ErrorMessageViewModel.ErrorHeading = PnIDModeler.Resources.ResourceMain.IDS_OPEN_PROJECT_SUCCESS;
        this._OpenProject_ErrorMessageViewModel.ErrorDetail = PnIDModeler.Resources.ResourceMain.IDS_OPEN_PROJECT_SUCCESS_MORE_INFO;
        this.DialogResult = true;
        this.CloseAction.Invoke();
      }
    }

    /// <summary>
    /// Reached when HasPermissionToAssociatedProject is false. ErrType keeps whatever value it had
    /// before.
    /// </summary>
    public void ShowErrorMessagePage()
    {
      _OpenProject_ErrorMessageViewModel.ErrorHeading = PnIDModeler.Resources.ResourceMain.IDS_PROJECT_OOPS;
      _OpenProject_ErrorMessageViewModel.ErrorDetail = PnIDModeler.Resources.ResourceMain.IDS_OOPS_MORE_INFO_FORBIDDEN;
      CurrentPage = this._OpenProject_ErrorMessageViewModel;
    }

    /// <summary>
    /// Returns null when the response is not a GetProjectInfoResponse. Every failure is journaled.
    /// With bThrowException false, every exception becomes a null return. With it true, an
    /// AggregateException is replaced by a plain Exception carrying its inner message, and any
    /// other exception is rethrown unchanged.
    /// </summary>
    public static PnIDModeler.CloudDocProject OpenPnIdProject(string region, string projectId, bool bThrowException = false)
    {
      try
      {
        var req = PnIDModeler.AdWebServices.CreateGetProjectInfoRequest(region, projectId);
        var resp = req.GetResponse() as GetProjectInfoResponse;
        if (resp == null)
          return null;
        return new PnIDModeler.CloudDocProject(region, resp.Project);
      }
      catch (AggregateException ex)
      {
        ClientApp.HostApp.PnidJournalComment("OpenPnIdProject", ex.Message);
        // Task.Wait throws AggregateException
        if (!bThrowException)
          return null;
        // if it is AggregateException, try to get inner exception message
        var msg = ex.InnerException.Message;
        // A new Exception is thrown so callers see the inner failure's text instead of the
        // aggregate's generic message; the original type and stack are not kept.
        throw new System.Exception(msg);
      }
      catch (Exception ex)
      {
        ClientApp.HostApp.PnidJournalComment("OpenPnIdProject", ex.Message);
        if (!bThrowException)
          return null;
        throw;
      }
    }

    /// <summary>
    /// Runs on the worker thread and passes true, so a failure surfaces as e.Error and the
    /// completion handler shows the permission error. The result is the project name, or an empty
    /// string when the lookup returned null.
    /// </summary>
    private void workerA360OpenProject_DoWork(object sender, DoWorkEventArgs e)
    {
      var doc = e.Argument as PnIDModeler.CloudDocProject;
      string name = string.Empty;

      var ado = OpenPnIdProject(doc.Region, doc.Id, true);
      if (ado != null)
        name = ado.Name;

      e.Result = name;
    }

    /// <summary>
    /// Decides which page follows the listing. Cancellation is checked first, then errors, then the
    /// result codes set by DoWork: 1 means no hub and 2 means no A360 project had an id. Code 0 or
    /// 3 falls through to the list page.
    /// </summary>
    private void workerA360ProjectsList_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      if (e.Cancelled)
      {
        this._OpenProject_ErrorMessageViewModel.ErrorHeading = PnIDModeler.Resources.ResourceMain.IDS_LIST_PROJECT_CANCEL;
        this._OpenProject_ErrorMessageViewModel.ErrorDetail = string.Empty;
        this.CurrentPage = this._OpenProject_ErrorMessageViewModel;
        return;
      }

      if (e.Error != null)
      {
        this._OpenProject_ErrorMessageViewModel.ErrorHeading = PnIDModeler.Resources.ResourceMain.IDS_LIST_PROJECT_ERROR;
        // The detail text comes from DocumentExceptionMessage; ErrType is changed here only for
        // NotEntitled and otherwise keeps its earlier value.
        this._OpenProject_ErrorMessageViewModel.ErrorDetail = P360OpenProjectDialogViewModel.DocumentExceptionMessage(e.Error, true);
        if (e.Error.InnerException is PlantException)
        {
          PlantException innerPlantEx = e.Error.InnerException as PlantException;
          if (innerPlantEx != null && innerPlantEx.InternalError == Autodesk.Plant.Common.Exceptions.PlantErrorCode.NotEntitled)
            this._OpenProject_ErrorMessageViewModel.ErrType = P360OpenProject_ErrorMessageViewModel.ErrorType.NoC4PEntitlement;
        }
        this.CurrentPage = this._OpenProject_ErrorMessageViewModel;
        return;
      }

      // DoWork leaves e.Result null when matches were found, and that reads as 0 here.
      int result = 0;
      if (e.Result != null && e.Result is int)
        result = (int)e.Result;

      if (result == 1)
      {
        this._OpenProject_ErrorMessageViewModel.ErrType = P360OpenProject_ErrorMessageViewModel.ErrorType.NoHub;
        this._OpenProject_ErrorMessageViewModel.ErrorHeading = PnIDModeler.Resources.ResourceMain.NoHubErrorTitle;
        this._OpenProject_ErrorMessageViewModel.ErrorDetail = PnIDModeler.Resources.ResourceMain.NoHubErrorDetail;
        this.CurrentPage = this._OpenProject_ErrorMessageViewModel;
        return;
      }

      if (result == 2)
      {
        this._OpenProject_ErrorMessageViewModel.ErrType = P360OpenProject_ErrorMessageViewModel.ErrorType.NoBIMProject;
        this._OpenProject_ErrorMessageViewModel.ErrorHeading = PnIDModeler.Resources.ResourceMain.NoBIM360ProjectErrorTitle;
        this._OpenProject_ErrorMessageViewModel.ErrorDetail = PnIDModeler.Resources.ResourceMain.NoBIM360ProjectErrorDetail;
        this.CurrentPage = this._OpenProject_ErrorMessageViewModel;
        return;
      }

      this.CurrentPage = _OpenProject_ProjectsListViewModel;
      // For example, code 3 (nothing matched) leaves the dictionary empty, so Count is 0 and the
      // "no project" notice is made visible.
      if (this._OpenProject_ProjectsListViewModel.HubsProjectsDocProjects == null || this._OpenProject_ProjectsListViewModel.HubsProjectsDocProjects.Count <= 0)
        this._OpenProject_ProjectsListViewModel.NoProjectErrVisibility = Visibility.Visible;
    }

    /// <summary>
    /// Sends one request per region. A failing region is journaled and skipped, so the list can be
    /// partial or empty, and its order follows how the HashSet enumerates.
    /// </summary>
    public ObservableCollection<PnIDModeler.CloudDocProject> FetchPlantProjectsList(HashSet<string> allRegions)
    {
      var retList = new ObservableCollection<PnIDModeler.CloudDocProject>();

      foreach (string region in allRegions)
      {
        try
        {
          GetProjectsListRequest req = PnIDModeler.AdWebServices.CreateGetProjectsListRequest(region);
          var resp = req.GetResponse() as GetProjectsListResponse;
          if (resp != null)
          {
            foreach (ProjectInfo proj in resp.ProjectsList)
            {
              retList.Add(new PnIDModeler.CloudDocProject(region, proj));
            }
          }
        }
        catch (Exception ex)
        {
          string msg = ex.Message;
          ClientApp.HostApp.PnidJournalComment("FetchPlantProjectsList", msg);
          // ignore exception.  If we failed to get plant projcts on one hub, we want to continue with other hubs
        }
      }
      return retList;
    }

    /// <summary>
    /// Blocks the calling thread, which is the listing worker, until the hub query and every
    /// per-hub task finish. No hubs sets isNobub and returns an empty list. Only hubs whose id
    /// starts with "b." are queried for projects, and the returned order is not defined.
    /// </summary>
    public List<PnIDModeler.DocA360Project> FetchA360Projects(out bool isNobub)
    {
      isNobub = false;
      string region = null;
      var client = ProjectsService.Instance.Client(region);
      var tHubs = client.GetA360Hubs();
      var hubs = tHubs.GetAwaiter().GetResult();
      var hubList = hubs.ToList();
      // A ConcurrentBag is used because the per-hub lambdas resume after their await on
      // thread-pool threads and may add items at the same time.
      ConcurrentBag<PnIDModeler.DocA360Project> a360projList = new ConcurrentBag<PnIDModeler.DocA360Project>();

      if (hubList.Count == 0)
      {
        isNobub = true;
        return a360projList.ToList();
      }
      //now, use the number of hubs we have to pull the project from those hubs
      var tasks = hubList.Select(async hub =>
      {
        if (ProjectsService.Instance.P360APIVersion == 1)
        {
          System.Windows.MessageBox.Show("we don't support v1 anymore");
        }
        else
        {
          if (hub.A360HubId.StartsWith("b."))
          {// we get A360 projects from Data API, these projects are inside BIM360 Projects.
            try
            {
              var cltHub = ProjectsService.Instance.Client(hub.Region);
              var retId = await cltHub.GetA360HubProjects(hub.A360HubId);
              // GetA360HubProjects returns a job id. The code waits on that job, and its Data
              // holds a JSON array of A360ProjectResponse.
              var savedNotification = PnIDModeler.CloudDocumentService.WaitJobRequestComplete(retId, hub.Region, 60, null);
              var strArray = savedNotification.Data;

              var jsonSerializerSettings = new Newtonsoft.Json.JsonSerializerSettings();
              var results = Newtonsoft.Json.JsonConvert.DeserializeObject<Autodesk.Plant.Common.Entities.A360ProjectResponse[]>(strArray, jsonSerializerSettings);
              // Each project is stamped with its hub's id, name, edition and region so DoWork can
              // group it by hub later.
              results.ToList().ForEach(y =>
              {
                PnIDModeler.CloudDocA360Project docA360Project = new PnIDModeler.CloudDocA360Project();
                docA360Project.Region = hub.Region;
                docA360Project.HubId = hub.A360HubId;
                docA360Project.HubName = hub.Name;
                docA360Project.HubEdition = hub.Edition;
                docA360Project.A360ProjectId = y.A360ProjectId;
                docA360Project.Name = y.Name;
                docA360Project.RootFolderUrn = y.ProjectRootFolderUrn;
                a360projList.Add(docA360Project);
              });
            }
            catch (Exception ex)
            {
              var msg = "Fail to fetch A360 projects from hub: ID=" + hub.A360HubId + ", Name=" + hub.Name;
              ClientApp.HostApp.PnidJournalComment("FetchA360Projects", msg);
              ClientApp.HostApp.PnidJournalComment("FetchA360Projects", ex.Message);
            }
          }
        }
      });

      Task.WaitAll(tasks.ToArray());
      return a360projList.ToList();
    }

    /// <summary>
    /// Runs the listing on the worker thread. It sets e.Result to 1 when there is no hub, 2 when no
    /// project has an A360ProjectId, and 3 when no plant project matches; on success e.Result is
    /// left unset. Exceptions are journaled and rethrown, so they reach the completion handler as
    /// e.Error.
    /// </summary>
    private void workerA360ProjectsList_DoWork(object sender, DoWorkEventArgs e)
    {
      try
      {
        var a360ProjList = new ObservableCollection<PnIDModeler.DocProject>();

        bool isNobub;
        var a360Projects = FetchA360Projects(out isNobub);
        if (isNobub)
        {
          e.Result = 1;
          return;
        }

        var a360ProjList2 = new List<PnIDModeler.DocA360Project>();
        // Regions are gathered so plant projects are fetched once per distinct region; for
        // example, three A360 projects in one region lead to a single request.
        var allRegions = new HashSet<string>();
        foreach (var a360Project in a360Projects)
        {
          if (a360Project.Region != null)
            allRegions.Add(a360Project.Region);
          if (a360Project.A360ProjectId != null)
            a360ProjList2.Add(a360Project);
        }

        if (a360ProjList2.Count == 0)
        {
          e.Result = 2;
          return;
        }
        var HubsProjectsDocProjects = new Dictionary<Tuple<string, string>, Dictionary<Tuple<string, string>, List<PnIDModeler.CloudDocProject>>>();
        // The list page gets this instance before it is filled. Its setter raises notifications
        // now, while the dictionary is empty, and the entries added below go into the same object.
        this._OpenProject_ProjectsListViewModel.HubsProjectsDocProjects = HubsProjectsDocProjects;

        var retList = FetchPlantProjectsList(allRegions);
        foreach (var proj in retList)
        {
          // Matching is a substring test, and the loop breaks on the first A360 project whose id
          // contains the plant id. So each plant project lands under at most one hub and A360
          // project pair.
          string projId = proj.GetProjectProperty("ProjectId");
          foreach (var ap in a360ProjList2)
          {
            if (!string.IsNullOrEmpty(ap.A360ProjectId) && !string.IsNullOrEmpty(projId))
            {
              if (ap.A360ProjectId.Contains(projId))// a360 project id may or may not equal to plant project Id, but it likely should contain plant project id
              {
                // Tuple keys compare by value, so every match for the same hub id and name shares
                // one entry.
                var hubTuple = new Tuple<string, string>(ap.HubId, ap.HubName);
                if (!HubsProjectsDocProjects.ContainsKey(hubTuple))
                  HubsProjectsDocProjects.Add(hubTuple, new Dictionary<Tuple<string, string>, List<PnIDModeler.CloudDocProject>>());
                var a360projects = HubsProjectsDocProjects[hubTuple];
                var a360Tuple = new Tuple<string, string>(ap.A360ProjectId, ap.Name);
                if (!a360projects.ContainsKey(a360Tuple))
                  a360projects.Add(a360Tuple, new List<PnIDModeler.CloudDocProject>());
                var docProjects = a360projects[a360Tuple];
                docProjects.Add(proj);
                a360projects[a360Tuple] = docProjects;
                HubsProjectsDocProjects[hubTuple] = a360projects;
                break;
              }
            }
          }
        }

        // Code 3 reaches the completion handler, which then shows the list page with the "no
        // project" notice.
        if (HubsProjectsDocProjects.Count == 0)
          e.Result = 3;
      }
      catch (Exception ex)
      {
        ClientApp.HostApp.PnidJournalComment("workerA360ProjectsList_DoWork", ex.Message);
        throw;
      }
    }

    private void projectSelectionFillerViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }

    /// <summary>
    /// The list page raises these pseudo-property names from its command overrides. Reading its
    /// SelectedProject may first auto-select the associated project. The panel is disabled before
    /// the worker starts, which prevents a second click from calling RunWorkerAsync on a busy
    /// worker; the completion handler enables it again.
    /// </summary>
    private void projectSelectionProjectsListViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "HelpInvoked")
      {
        LaunchBrowser();
        return;
      }

      if (e.PropertyName != "MoveToNextScreen")
        return;

      this.SelectedProject = _OpenProject_ProjectsListViewModel.SelectedProject;

      if (!this.HasPermissionToAssociatedProject)
      {
        this.ShowErrorMessagePage();
        return;
      }

      this._OpenProject_ProjectsListViewModel.OpeningProjectVisibility = Visibility.Visible;
      this._OpenProject_ProjectsListViewModel.DockPanelIsEnabled = false;
      this.workerA360OpenProject.RunWorkerAsync(this.SelectedProject);
    }
    /// <summary>
    /// Handles the same pseudo-property protocol for a progress page.
    /// </summary>
    private void projectSelectionProgressViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "HelpInvoked")
      {
        LaunchBrowser();
        return;
      }
    }

    
    /// <summary>
    /// On "MoveToNextScreen" this handler closes the dialog with DialogResult true without opening
    /// anything.
    /// </summary>
    private void projectSelectionFinishViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if(e.PropertyName == "HelpInvoked")
      {
        LaunchBrowser();
        return;
      }

      if(e.PropertyName == "MoveToNextScreen")
      {
        this.DialogResult = true;
        this.CloseAction();
      }
    }

    /// <summary>
    /// Starts the listing worker without the entitlement and error-page checks done in
    /// StartOpenProjectProcess.
    /// </summary>
    private void PopulateA360ProjectsList()
    {
      this.workerA360ProjectsList.RunWorkerAsync();
    }

    private void LaunchBrowser()
    {
    }
  }

  /// <summary>
  /// Passes its commands to the host as PropertyChanged notifications, so the host reacts through
  /// its subscription.
  /// </summary>
  class P360OpenProject_FillerViewModel : P360OpenProjectViewModel
  {
    public override void MoveToNextScreen(object obj)
    {
      RaisePropertyChanged("MoveToNextScreen");
    }

    public override void HelpInvoked(object obj)
    {
      RaisePropertyChanged("HelpInvoked");
    }
  }

  /// <summary>
  /// Filters a nested dictionary keyed (hub id, hub name) to (A360 project id, name) to plant
  /// projects, using the current hub and A360 project selections.
  /// </summary>
  class P360OpenProject_ProjectsListViewModel : P360OpenProjectViewModel
  {
    /// <summary>
    /// These resource strings fill both items of the "all" tuples, and the filters compare Item1
    /// against them without regard to case.
    /// </summary>
    public static string AllHubs = PnIDModeler.Resources.ResourceMain.IDS_LIST_ALL_HUBS; 
    public static string AllA360Projects = PnIDModeler.Resources.ResourceMain.IDS_LIST_ALL_PROJECTS;
    private Tuple<string, string> _SelectedHub = null;
    private Tuple<string, string> _SelectedA360Project = null;
    private Dictionary<Tuple<string, string>, Dictionary<Tuple<string, string>, List<PnIDModeler.CloudDocProject>>> _HubProjectProjects = new Dictionary<Tuple<string, string>, Dictionary<Tuple<string, string>, List<PnIDModeler.CloudDocProject>>>();
    private PnIDModeler.CloudDocProject _SelectedProject = null;
    private System.Windows.Visibility _NoProjectErrVisibility = System.Windows.Visibility.Hidden;
    /// <summary>
    /// Setting these public fields directly skips the change notification that the matching
    /// properties raise.
    /// </summary>
    public System.Windows.Visibility _OpeningProjectVisibility = System.Windows.Visibility.Hidden;
    public bool _DockPanelIsEnabled = true;


    public P360OpenProject_ProjectsListViewModel()
    {
      this.NoProjectErrVisibility = System.Windows.Visibility.Hidden;
      this.OpeningProjectVisibility = System.Windows.Visibility.Hidden;
      this.DockPanelIsEnabled = true;
    }

    /// <summary>
    /// The setter notifies the three derived lists, so the bound views read them again.
    /// </summary>
    public Dictionary<Tuple<string, string>, Dictionary<Tuple<string, string>, List<PnIDModeler.CloudDocProject>>> HubsProjectsDocProjects
    {
      get { return this._HubProjectProjects; }
      set
      {
        this._HubProjectProjects = value;
        RaisePropertyChanged("HubsList");
        RaisePropertyChanged("A360ProjectsList");
        RaisePropertyChanged("ProjectsList");
      }
    }

    public System.Windows.Visibility NoProjectErrVisibility
    {
      get => this._NoProjectErrVisibility; 
      set
      {
        this._NoProjectErrVisibility = value;
        RaisePropertyChanged("NoProjectErrVisibility");
      }
    }

    /// <summary>
    /// Builds a new collection on every read. As a side effect it sets SelectedHub to the "all
    /// hubs" entry, which also resets SelectedA360Project, so each re-read resets both filters. The
    /// count check always passes because the "all" entry is added first.
    /// </summary>
    public ObservableCollection<Tuple<string, string>> HubsList
    {
      get
      {
        var hubList = new ObservableCollection<Tuple<string, string>>();
        hubList.Add(new Tuple<string, string>(AllHubs, AllHubs)); // add option for all hubs 
        foreach (var k in HubsProjectsDocProjects.Keys)
          hubList.Add(k);
        if (hubList.Count > 0)
          this.SelectedHub = hubList[0]; // set default to item 1
        return hubList;
      }
    }

    /// <summary>
    /// The setter raises no notification for SelectedHub itself. It refreshes A360ProjectsList and
    /// resets the A360 selection to "all", which also refreshes ProjectsList.
    /// </summary>
    public Tuple<string, string> SelectedHub
    {
      get
      {
        return this._SelectedHub;
      }
      set
      {
        this._SelectedHub = value;
        RaisePropertyChanged("A360ProjectsList");
        this.SelectedA360Project = new Tuple<string, string>(AllA360Projects, AllA360Projects); // anytime A360 changes, set selection A360 to default
      }
    }
    /// <summary>
    /// SelectedHub must not be null, because its Item1 is read. A hub missing from the dictionary
    /// yields only the "all" entry.
    /// </summary>
    public ObservableCollection<Tuple<string, string>> A360ProjectsList
    {
      get
      {
        var projList = new ObservableCollection<Tuple<string, string>>();
        projList.Add(new Tuple<string, string>(AllA360Projects, AllA360Projects)); // add option for all a360projects

        if (this.HubsProjectsDocProjects != null && !string.IsNullOrEmpty(this.SelectedHub.Item1))
        {
          if (string.Compare(this.SelectedHub.Item1, AllHubs, true) == 0)
          {// all hubs
            foreach (var hub in this.HubsProjectsDocProjects.Keys)
            {
              var l = this.HubsProjectsDocProjects[hub];
              foreach (var k in l.Keys)
                projList.Add(k);
            }
          }
          else if(this.HubsProjectsDocProjects.ContainsKey(this.SelectedHub))
          {
            var v = this.HubsProjectsDocProjects[this.SelectedHub];
            foreach (var k in v.Keys)
              projList.Add(k);
          }
        }
        return projList;
      }
    }

    /// <summary>
    /// Selects the entry of the currently filtered ProjectsList whose Id equals the host's
    /// associated project id. The selection is left as it was when there is no host, no id or no
    /// match.
    /// </summary>
    public void SetAssociatedProjectInfo()
    {
      var app = ClientApp.HostApp;
      if (app == null)
        return;

      var entityId = app.GetAssociatedPnIdProjectId();
      if (string.IsNullOrEmpty(entityId))
        return;

      foreach (var proj in ProjectsList)
      {
        if (entityId == proj.Id)
        {
          this.SelectedProject = proj;
          return;
        }
      }
    }

    /// <summary>
    /// The setter notifies ProjectsList so the plant project list is filtered again.
    /// </summary>
    public Tuple<string, string> SelectedA360Project
    {
      get
      {
        return this._SelectedA360Project;
      }
      set
      {
        this._SelectedA360Project = value;
        RaisePropertyChanged("SelectedA360Project");
        RaisePropertyChanged("ProjectsList");
      }
    }

    /// <summary>
    /// Covers four cases: all hubs with all projects returns everything; one hub with all projects
    /// returns that hub's projects; all hubs with one project returns the first hub holding that
    /// key; and one hub with one project is a direct lookup. Both selections must be non-null. The
    /// dictionary indexers throw KeyNotFoundException for keys that are missing.
    /// </summary>
    public ObservableCollection<PnIDModeler.CloudDocProject> ProjectsList
    {
      get
      {
        var docProjectList = new ObservableCollection<PnIDModeler.CloudDocProject>();

        if (this.HubsProjectsDocProjects != null && !string.IsNullOrEmpty(this.SelectedHub.Item1) && !string.IsNullOrEmpty(this.SelectedA360Project.Item1))
        {
          if (string.Compare(this.SelectedA360Project.Item1, AllA360Projects, true) == 0)
          {// all projects
            if (string.Compare(this.SelectedHub.Item1, AllHubs, true) == 0)
            {
              foreach (var hub in this.HubsProjectsDocProjects.Values)
              {
                foreach (var l in hub.Values)
                {
                  foreach (var k in l)
                    docProjectList.Add(k);
                }
              }
            }
            else
            {
              var hub = this.HubsProjectsDocProjects[this.SelectedHub];
              foreach (var l in hub.Values)
              {
                foreach (var k in l)
                  docProjectList.Add(k);
              }
            }
          }
          else
          {
            if(string.Compare(this.SelectedHub.Item1, AllHubs, true) == 0)
            {
              foreach (var p2p in this.HubsProjectsDocProjects.Values)
              {
                if (p2p.ContainsKey(this.SelectedA360Project))
                {
                  foreach (var k in p2p[this.SelectedA360Project])
                    docProjectList.Add(k);
                  break;
                }
              }
            }
            else
            {
              var p2p = this.HubsProjectsDocProjects[this.SelectedHub];
              var l = p2p[this.SelectedA360Project];
              foreach (var k in l)
                docProjectList.Add(k);
            }
          }
        }
        return docProjectList;
      }
    }

    /// <summary>
    /// While the stored value is null, every read tries SetAssociatedProjectInfo again, which may
    /// assign it through the setter and raise SelectedProject from inside this getter.
    /// </summary>
    public PnIDModeler.CloudDocProject SelectedProject
    {
      get
      {
        // if we have not auto selected the associate project, do it now
        if(this._SelectedProject == null)
          this.SetAssociatedProjectInfo();

        return this._SelectedProject;
      }
      set
      {
        this._SelectedProject = value;
        RaisePropertyChanged("SelectedProject");
      }
    }

    /// <summary>
    /// The host shows this while the open worker runs and hides it when the worker finishes.
    /// </summary>
    public System.Windows.Visibility OpeningProjectVisibility
    {
      get { return this._OpeningProjectVisibility; }
      set
      {
        this._OpeningProjectVisibility = value;
        RaisePropertyChanged("OpeningProjectVisibility");
      }
    }

    /// <summary>
    /// The host turns this off while a project is opening and back on in the open worker's
    /// completion handler.
    /// </summary>
    public bool DockPanelIsEnabled
    {
      get { return this._DockPanelIsEnabled; }
      set
      {
        this._DockPanelIsEnabled = value;
        RaisePropertyChanged("DockPanelIsEnabled");
      }
    }

    /// <summary>
    /// Raises the name the host listens for, so the host can start the open.
    /// </summary>
    public override void MoveToNextScreen(object obj)
    {
      RaisePropertyChanged("MoveToNextScreen");
    }

    public override void HelpInvoked(object obj)
    {
      RaisePropertyChanged("HelpInvoked");
    }
  }
}
