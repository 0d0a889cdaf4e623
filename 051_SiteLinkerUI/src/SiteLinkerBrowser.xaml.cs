/*
 * Hosts a web page, dcbrowser.html from the "resource" folder beside the assembly, in a modal
 * window, and exposes a SiteLinkerUIInterop object to its script as "HostApp". The page calls the
 * interop's lowercase methods to list hubs and folders through the drive wrapper, read topography
 * level and type options, and pick an item. Every reply is a JSON string, and failures go through
 * JSInteropObject.NewError. openDCItem stores the chosen path, level and type on the window and
 * closes it, so the values can be read after ShowDialog returns. SetTopographyOptions has to run
 * before the page asks for options, because each call appends to the lists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Collaborate;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using Newtonsoft.Json;
using SiteLinker;
using ADP = SiteLinker.ADP;
using Grid = System.Windows.Controls.Grid;

namespace SiteLinkerUI
{
  public partial class SiteLinkerBrowser : ChildWindow
  {
    public WebBrowserControl browser;
    /// <summary>
    /// Set by openDCItem to the workspace path of the chosen item; closing with Escape or
    /// closeDCWindow leaves it unset.
    /// </summary>
    public string SelectedPath { get; internal set; }  // Selected path value
    /// <summary>
    /// Updated by getLastPath and by listDCFolders when the user browses, and copied to the
    /// settings by Show once the dialog closes.
    /// </summary>
    public string LastPath { get; internal set; }

    public string SelectedLevelId { get; internal set; }

    public string SelectedTypeId { get; internal set; }

    public SiteLinkerBrowser()
    {
      this.InitializeComponent();
      this.browser = new WebBrowserControl()
      {
        Name = "browser",
        Uid = "SiteLinker_browser"
      };
      m_mainPanel.Children.Add(browser);
    }

    public void Show(SiteLinkerUIInterop interop)
    {
      // The page is resolved relative to this assembly's own folder rather than the working
      // directory.
      string assemblyDir = Path.GetDirectoryName(Assembly.GetAssembly(typeof(SiteLinkerBrowser)).Location);
      string location = Path.Combine(assemblyDir, "resource", "dcbrowser.html");

      browser.Address = location;

      // Registered before ShowDialog so the page's script can reach the interop under the name
      // "HostApp", which must match what the script uses.
      browser.RegisterHostObjects += (s, e) =>
        {
          e.RegisterHostObject("HostApp", interop);
        };

      Title = SiteLinkerUIResource.LinkTopography;
      SetParent(Process.GetCurrentProcess().MainWindowHandle);

      // Blocks until the window closes, so the settings below are written only after the user is
      // done.
      ShowDialog();

      // Saved whether or not an item was picked; it can be empty when getLastPath rejected the
      // stored path.
      Properties.Settings.Default.LastPath = LastPath;
      Properties.Settings.Default.Save();
    }

    protected override bool OnContextHelp()
    {
      var linkInfo = new Autodesk.Revit.UI.ContextualHelp(ContextualHelpType.ContextId, "HDialog_LinkTopography");
      linkInfo.Launch();
      return true;
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
      // Escape closes without touching SelectedPath, SelectedLevelId or SelectedTypeId.
      if (e.Key == Key.Escape)
      {
        this.Close();
      }
    }
  }

  public class JSInteropObject
  {
    [JsonProperty]
    public string Error;      // Error message display in browser

    public bool AutoClose;    // Close parent UI when error happened?

    /// <summary>
    /// Returns JSON such as {"Error":"...","AutoClose":true}. Only UserMismatchedException sets
    /// AutoClose and gets its own text. Any other exception maps to the generic
    /// DesktopConnectorError text, so the exception's own message reaches only the journal through
    /// the callers' Log calls.
    /// </summary>
    public static string NewError(Exception e)
    {
      var errObj = new JSInteropObject();
      errObj.AutoClose = false;

      if (e is UserMismatchedException)
      {
        errObj.Error = SiteLinkerUIResource.UserMismatched;
        errObj.AutoClose = true;
      }
      else
      {
        errObj.Error = SiteLinkerUIResource.DesktopConnectorError;
      }

      return JsonConvert.SerializeObject(errObj);
    }
  }


  public class JSItem : JSInteropObject
  {
    public string Id;
    public string Name;
    public string Path;      // workspace path
    public bool IsContainer;
    /// <summary>
    /// Milliseconds since the Unix epoch in UTC, as computed in ConvertToJson.
    /// </summary>
    public long UpdatedDate;
    /// <summary>
    /// VersionLabel of the item, or 0 when GetSafeProperty cannot supply it.
    /// </summary>
    public long Version;
    public string CreatedBy; //user's display name
  }

  /// <summary>
  /// Built by Util.ConvertAutodeskDriveException when the drive wrapper cannot be created, and sent
  /// to the page by getDCStatus.
  /// </summary>
  public class JSDCFailure : JSInteropObject
  {
    public string Title;
    public string Content;

    public class JSDCFailureHelp
    {
      public string Path;
      public string Text;
    }

    public JSDCFailureHelp[] Helps;
  }

  /// <summary>
  /// Pairs an element id, stored as its string form, with a display name under lowercase JSON keys.
  /// </summary>
  class TopoOption
  {
    [JsonProperty(PropertyName = "id")]
    public string Id { set; get; }

    [JsonProperty(PropertyName = "name")]
    public string Name { set; get; }

    public TopoOption(ElementId id, string name)
    {
      Id = id.ToString();
      Name = name;
    }
  }

  class HostAppOptions
  {
    [JsonProperty(PropertyName = "LevelOptions")]
    public List<TopoOption> LevelOptions { set; get; }

    [JsonProperty(PropertyName = "TypeOptions")]
    public List<TopoOption> TypeOptions { set; get; }
  }

  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  public class SiteLinkerUIInterop
  {
    private const string SUFFIX = ".shared.dwg";

    private SiteLinkerBrowser _browser;
    private AutodeskDriveWrapper _drive;
    private string _userid;
    private string _language;
    /// <summary>
    /// Set only when the drive wrapper could not be created, in which case _drive stays null.
    /// </summary>
    private JSDCFailure _dcfailure;
    private Document _document;

    /// <summary>
    /// Filled by SetTopographyOptions with the preselected entry first and the rest after it.
    /// </summary>
    private readonly List<TopoOption> _typeOptions = new List<TopoOption>();
    private readonly List<TopoOption> _levelOptions = new List<TopoOption>();
    /// <summary>
    /// The drive wrapper is created first so that a recorded connector failure skips the sign-in
    /// check and the page can show that failure instead. With popSignin the login prompt is shown,
    /// and CancelUIException is thrown if sign-in is still not valid; without it,
    /// NotSigninException is thrown.
    /// </summary>
    public SiteLinkerUIInterop(SiteLinkerBrowser browser, Document doc, bool popSignin, string language)
    {
      try
      {
        _drive = new AutodeskDriveWrapper();
      }
      catch (Autodesk.DesktopConnector.API.ApiException e)
      {
        _dcfailure = Util.ConvertAutodeskDriveException(e);
      }
      catch (DesktopConnectorBIM360DocsNotFoundException e)
      {
        // BIM 360 Docs does not exist yet; record it so the page can report it.
        _dcfailure = Util.ConvertAutodeskDriveException(e);
      }
      catch (DesktopConnectorRootException e)
      {
        _dcfailure = Util.ConvertAutodeskDriveException(e);
      }

      if (!ManageSSO.isLoginValid() && _dcfailure == null)
      {
        if (popSignin)
        {
          Autodesk.Revit.AdWebServicesBaseUI.GetInstance().Login();

          if (!ManageSSO.isLoginValid())
            throw new CancelUIException();
        }
        else
        {
          throw new NotSigninException();
        }
      }

      // We must set the threads culture manually because the revit thread may have set a different
      // culture and that doesnt happen automatically until this thread does something we dont control (ie. our JS gets triggered with DotNetBrowser/CEF).
      CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture;
      CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture;

      _browser = browser;
      _document = doc;
      _language = !string.IsNullOrEmpty(language) ? language : "en";

      // Captured after any sign-in so CheckUser can detect a later account switch.
      _userid = ManageSSO.getLoginUserId();
    }

    private void Log(string msg) => _document.Application.WriteJournalComment("SiteLinkerUI: " + msg, true);

    /// <summary>
    /// Throws UserMismatchedException when the signed-in account differs from the one at
    /// construction; NewError turns that into an AutoClose reply.
    /// </summary>
    private void CheckUser()
    {
      if (ManageSSO.getLoginUserId() != _userid)
      {
        throw new UserMismatchedException();
      }
    }

    public string getLanguage()
    {
      return _language;
    }

    /// <summary>
    /// "{}" tells the page the connector started without failure.
    /// </summary>
    public string getDCStatus()
    {
      if (_dcfailure != null)
      {
        return JsonConvert.SerializeObject(_dcfailure);
      }
      else
      {
        return "{}";
      }
    }
    /// <summary>
    /// Checks every prefix of the stored path by listing it: "A\B\C" checks "A", then "A\B", then
    /// "A\B\C". Any exception, including a null setting or a missing drive wrapper, clears both the
    /// window's value and the setting and returns "".
    /// </summary>
    public string getLastPath()
    {
      var path = Properties.Settings.Default.LastPath;
      try
      {
        // test valid by convert to corresponding ids.
        var paths = path.Split('\\');
        for (int i = 0; i < paths.Length; i++)
        {
          var partPath = String.Join("\\", paths.Take(i + 1).ToArray());
          _drive.ListDCFolders(_drive.ConvertPathToId(partPath));
        }

        _browser.LastPath = path;
        return path;
      }
      catch (Exception)  // path is wrong, no permission or session timeout.
      {
        _browser.LastPath = ""; // covered the wrong path.
        Properties.Settings.Default.LastPath = "";
        return "";
      }
    }

    /// <summary>
    /// Turns the id into a path and the path into an item, then stores its workspace path along
    /// with the level and type ids exactly as the page sent them.
    /// </summary>
    public string openDCItem(string id, string levelId, string typeId)
    {
      try
      {
        CheckUser();

        var selectedPath = _drive.GetItemByPath(_drive.ConvertIdToPath(id)).WorkspacePath;
        _browser.SelectedPath = selectedPath;
        _browser.SelectedLevelId = levelId;
        _browser.SelectedTypeId = typeId;

        // Called after the properties are set so they already hold the selection when ShowDialog
        // returns.
        closeDCWindow();
        return "{}";
      }
      catch (Exception e)
      {
        Log(e.Message);
        return JSInteropObject.NewError(e);
      }
    }

    public string closeDCWindow()
    {
      try
      {
        // The page calls in on another thread, and a WPF window must be closed on its own
        // dispatcher; BeginInvoke returns before the close happens.
        _browser.Dispatcher.BeginInvoke(new Action(() => { _browser.Close(); }));
        return "{}";
      }
      catch (Exception e)
      {
        Log(e.Message);
        return JSInteropObject.NewError(e);
      }
    }

    #region Host App Interop

    /// <summary>
    /// The current type and level go first when they resolve to a ToposolidType or Level, then all
    /// others follow. For example, with level L2 preset among L1, L2 and L3, the list becomes L2
    /// followed by L1 and L3 in collector order. With an invalid id nothing is preset and every
    /// element is listed.
    /// </summary>
    internal void SetTopographyOptions(SiteLinkerUIData data)
    {
      if (data.ElemTypeId != ElementId.InvalidElementId)
      {
        var type = _document.GetElement(data.ElemTypeId) as ToposolidType;
        if (type != null)
        {
          _typeOptions.Add(new TopoOption(data.ElemTypeId, type.FamilyName + " : " + type.Name));
        }
      }
      if (data.LevelId != ElementId.InvalidElementId)
      {
        var level = _document.GetElement(data.LevelId) as Level;
        if (level != null)
        {
          _levelOptions.Add(new TopoOption(data.LevelId, level.Name));
        }
      }
      _typeOptions.AddRange(GetOtherTypeOptions(data.ElemTypeId));
      _levelOptions.AddRange(GetOtherLevelOptions(data.LevelId));
    }

    public string getTopographyOptions()
    {
      var options = new HostAppOptions
      {
        TypeOptions = _typeOptions,
        LevelOptions = _levelOptions
      };
      try
      {
        return JsonConvert.SerializeObject(options);
      }
      catch (Exception e)
      {
        Log(e.Message);
        return JSInteropObject.NewError(e);
      }
    }
    #endregion

    /// <summary>
    /// An empty hub list is reported under NO_HUBS_FOUND but still returns "[]" to the page.
    /// </summary>
    public string listDCHubs()
    {
      try
      {
        CheckUser();

        var hubs = _drive.ListDCHubs();
        if (hubs.Length == 0)
        {
          ADP.ADPWorker.Report(ADP.ADPWorker.Key.DriveExecution, "NO_HUBS_FOUND");
        }

        return ConvertToJson(hubs);
      }
      catch (Exception e)
      {
        Log(e.Message);
        return JSInteropObject.NewError(e);
      }
    }

    /// <summary>
    /// With ignoreExceptions true, LastPath is left alone and any failure returns "[]" instead of
    /// an error object.
    /// </summary>
    public string listDCFolders(string id, bool ignoreExceptions)
    {
      try
      {
        CheckUser();

        if (!ignoreExceptions)
        {
          _browser.LastPath = _drive.ConvertIdToPath(id);
        }

        var items = _drive.ListDCFolders(id);

        // Folders are kept, files are kept only when their name ends in SUFFIX and have it cut off
        // ("Site.shared.dwg" becomes "Site"), and all other files are dropped.
        var retParam = ConvertToJson(items, (jsItem) =>
        {
          if (jsItem.IsContainer)
          {
            return true;
          }
          else if (jsItem.Name.EndsWith(SUFFIX))
          {
            jsItem.Name = jsItem.Name.Substring(0, jsItem.Name.Length - SUFFIX.Length);
            return true;
          }
          else
          {
            return false;
          }
        });

        // Writes the journal event on the window's dispatcher thread with an empty callback.
        _browser.Dispatcher.Invoke(() => AddInJournalClient.JournalWriter.WriteAsyncEvent($@"ListDCFolders - {id}", () => {

        }, -1));

        return retParam;
      }
      catch (Exception e)
      {
        Log("DCAPI failure: " + id + " " + e.Message);
        if (ignoreExceptions)
        {
          return "[]";
        }
        return JSInteropObject.NewError(e);
      }
    }

    public void launchHelp(string helpId)
    {
      // Ids starting with "http" open as a URL; anything else is treated as a help context id.
      var linkInfo = new Autodesk.Revit.UI.ContextualHelp(helpId.StartsWith("http") ? ContextualHelpType.Url : ContextualHelpType.ContextId, helpId);
      linkInfo.Launch();
    }

    /// <summary>
    /// Reads the current login rather than the id captured at construction.
    /// </summary>
    public string getUserId()
    {
      //get login user id
      return Autodesk.Revit.DB.Collaborate.ManageSSO.getLoginUserId();
    }

    #region Private methods
    private IEnumerable<TopoOption> GetOtherTypeOptions(ElementId defaultId)
    {
      // The default id is excluded because SetTopographyOptions has already added it at the head
      // of the list.
      return new FilteredElementCollector(_document).OfClass(typeof(ToposolidType)).OfType<ToposolidType>()
        .Where(t => t.Id != defaultId)
        .Select(t => new TopoOption(t.Id, t.FamilyName + " : " + t.Name));
    }

    private IEnumerable<TopoOption> GetOtherLevelOptions(ElementId defaultId)
    {
      return new FilteredElementCollector(_document).OfClass(typeof(Level)).OfType<Level>()
        .Where(t => t.Id != defaultId)
        .Select(t => new TopoOption(t.Id, t.Name));
    }

    /// <summary>
    /// Sorts folders before files, since false orders before true on !IsContainer, then by the
    /// unstripped name; the predicate runs afterwards, lazily during serialization. UpdatedDate
    /// subtracts the tick count of 1970-01-01 UTC and divides by 10000 ticks per millisecond: one
    /// second past the epoch gives 10000000 / 10000 = 1000.
    /// </summary>
    private string ConvertToJson(Autodesk.DesktopConnector.API.Item[] items, Func<JSItem, bool> predicate = null)
    {
      var jsItems = items.Select(h => new JSItem
      {
        Id = _drive.ConvertPathToId(h.RelativePath),
        Name = h.Name,
        Path = h.RelativePath,
        IsContainer = h.IsFolder,
        UpdatedDate = (h.LastModifiedDate.ToUniversalTime().Ticks - 621355968000000000L) / 10000,
        CreatedBy = _drive.GetSafeProperty<string>(h.WorkspacePath, AutodeskDriveWrapper.PropertyString.CreatedBy, ""),
        Version = _drive.GetSafeProperty<long>(h.WorkspacePath, AutodeskDriveWrapper.PropertyString.VersionLabel, 0)
      }).OrderBy(l => !l.IsContainer).ThenBy(l => l.Name).ToList();

      IEnumerable<JSItem> filteredItems = (predicate != null) ? jsItems.Where(predicate) : jsItems;

      return JsonConvert.SerializeObject(filteredItems);
    }
    #endregion
  }
}
