// Stand-in for the host's API: the host application (its version, its open documents and its document events).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Microsoft.Extensions.DependencyInjection;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        internal readonly List<Document> OpenDocuments = new List<Document>();

        public string VersionNumber => "2025";
        public string VersionName => "Host stand-in 2025";
        public string VersionBuild => "25.0.0.0";
        public string SubVersionNumber => "2025.0";
        public string Username { get; set; } = Environment.UserName;
        /// <summary>The folders whose manifests the host loads: set by the host from its add-ins folder.</summary>
        public string CurrentUserAddinsLocation { get; set; } = string.Empty;
        public string AllUsersAddinsLocation { get; set; } = string.Empty;
        public LanguageType Language => LanguageType.English_USA;
        public bool IsValidObject => true;
        /// <summary>The shortest curve the host keeps (in feet).</summary>
        public double ShortCurveTolerance => 0.00256;

        public DocumentSet Documents => new DocumentSet(OpenDocuments);

        /// <summary>The folder of the systems analysis workflows; a run or a test may point it elsewhere.</summary>
        public string SystemsAnalysisWorkfilesRootPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SystemsAnalysis");

        /// <summary>The systems analysis workflows of the workflows folder: each "&lt;name&gt;.osw" file by its name.</summary>
        public IDictionary<string, string> GetSystemsAnalysisWorkflows() => !Directory.Exists(SystemsAnalysisWorkfilesRootPath)
            ? new Dictionary<string, string>()
            : Directory.GetFiles(SystemsAnalysisWorkfilesRootPath, "*.osw").OrderBy(f => f).ToDictionary(Path.GetFileNameWithoutExtension, f => f);

        public IList<string> GetSystemsAnalysisWorkflowNames() => GetSystemsAnalysisWorkflows().Keys.ToList();

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;
        public event EventHandler<DocumentSavingEventArgs> DocumentSaving;
        public event EventHandler<DocumentSavedEventArgs> DocumentSaved;
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<ExtendedApiToConfigureEventArgs> ExtendedApiToConfigure;
        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;
        public event EventHandler<DocumentOpeningEventArgs> DocumentOpening;
        public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs;
        public event EventHandler<ProjectBrowserDataChangedEventArgs> ProjectBrowserDataChanged;
        public event EventHandler<GetHubsRequestedEventArgs> GetHubsRequested;
        public event EventHandler<GetProjectsRequestedEventArgs> GetProjectsRequested;
        public event EventHandler<GetFolderContentsRequestedEventArgs> GetFolderContentsRequested;

        private IServiceProvider m_extendedApiServices;

        /// <summary>Stand-in plumbing: where the journal's comments go.</summary>
        public TextWriter Journal { get; set; } = TextWriter.Null;

        /// <summary>Sends an analytics record: the stand-in keeps it in the journal, and nothing leaves this machine.</summary>
        public void SendAdpData(Autodesk.ADPDesktopSDK.Facets.Core core) => Journal.WriteLine("AdpData: " + core);

        public void SendAdpData(Autodesk.Revit.DB.AddInId addInId, Autodesk.ADPDesktopSDK.Facets.Core core) => Journal.WriteLine($"AdpData: addin={addInId.GUID};{core}");

        /// <summary>Whether the host is playing a journal back.</summary>
        public bool IsJournalPlaying() => ApplicationServices.Journal.PlaybackFolder != null;

        /// <summary>The journal this session records to.</summary>
        public string RecordingJournalFilename => ApplicationServices.Journal.FilePath;

        public void WriteJournalComment(string comment, bool addTimeStamp) =>
            Journal.WriteLine(addTimeStamp ? $"journal {DateTime.Now:HH:mm:ss}: {comment}" : $"journal: {comment}");

        /// <summary>Checks the user's settings before a cloud operation; the stand-in keeps no settings that could be invalid.</summary>
        public static void ValidateUserConfigurationSettings(bool forCloudOperation)
        {
        }

        /// <summary>A service that an add-in registered while the extended API was configured; null if none did.</summary>
        public ServiceType GetExtendedApiService<ServiceType>() =>
            m_extendedApiServices == null ? default(ServiceType) : m_extendedApiServices.GetService<ServiceType>();

        /// <summary>
        /// Creates an object whose constructor takes services of the extended API; the arguments given fill the
        /// parameters no service answers.
        /// </summary>
        public T CreateInstanceWithExtendedApiServices<T>(params object[] arguments) =>
            ActivatorUtilities.CreateInstance<T>(m_extendedApiServices ?? new ServiceCollection().BuildServiceProvider(), arguments);

        /// <summary>Stand-in plumbing: the host's debug modes that are set (none unless a test sets one).</summary>
        public static ISet<string> DebugModes { get; } = new HashSet<string>();

        /// <summary>The debug mode that would skip the add-ins' subscription checks is refused: a subscription check always refuses here.</summary>
        public static bool IsDebugModeSet(string debugMode) => debugMode != "SkipSubscriptionCheckInAddins" && DebugModes.Contains(debugMode);

        private readonly Dictionary<string, string> m_libraryPaths = new Dictionary<string, string>();

        public Autodesk.Revit.Creation.Application Create { get; } = new Autodesk.Revit.Creation.Application();

        /// <summary>Opens a model file (a family or a project) in the host's model format; a file not in it throws.</summary>
        public Document OpenDocumentFile(string fileName)
        {
            var document = Document.ModelReader(this, fileName);
            document.PathName = Path.GetFullPath(fileName);
            document.Title = Path.GetFileNameWithoutExtension(fileName);
            return document;
        }

        /// <summary>A new, unsaved project made from a template file in the host's model format.</summary>
        public Document NewProjectDocument(string templateFileName) => Document.ModelReader(this, templateFileName);

        /// <summary>The user's library folders by name (Options, File Locations, Places); a copy, set back with SetLibraryPaths.</summary>
        public IDictionary<string, string> GetLibraryPaths() => new Dictionary<string, string>(m_libraryPaths);

        public void SetLibraryPaths(IDictionary<string, string> paths)
        {
            m_libraryPaths.Clear();
            foreach (var path in paths) m_libraryPaths[path.Key] = path.Value;
        }

        /// <summary>Stand-in plumbing: whether the user's subscription is in force; unpaid unless a test's own call sets it.</summary>
        public static bool OnSubscription { get; set; }

        public static bool IsOnSubscription() => OnSubscription;

        /// <summary>The stand-in host is a release build.</summary>
        public static bool IsPreviewRelease() => false;

        /// <summary>The cloud collaboration add-on is loaded once a server answers the host's cloud service.</summary>
        public static bool IsCloudCollaborationAddonLoaded() => CloudExternalServer != null;

        /// <summary>The project and model GUIDs of a cloud model named in its folder, as the active cloud server finds them; empty without one.</summary>
        public static IDictionary<string, string> GetCloudGUIDsByCloudModelInfo(string region, string projectId, string folderId, string modelName) =>
            CloudExternalServer?.GetCloudGUIDsByCloudModelInfo(region, projectId, folderId, modelName) ?? new Dictionary<string, string>();

        private static Autodesk.Revit.DB.ExternalService.ICloudExternalServer CloudExternalServer =>
            Autodesk.Revit.DB.ExternalService.ExternalServiceRegistry.GetService(Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.CloudExternalService)
                is Autodesk.Revit.DB.ExternalService.SingleServerService service && service.GetActiveServerId() != Guid.Empty
                ? service.GetServer(service.GetActiveServerId()) as Autodesk.Revit.DB.ExternalService.ICloudExternalServer
                : null;

        /// <summary>A value of the host's ini file (the strings kept below); empty when it has none.</summary>
        public static string GetIniVarString(string section, string key) => ReadRevitIniString(section, key);

        public ProductType Product => ProductType.Revit;

        /// <summary>Stand-in plumbing: the integer values of the host's ini file, by section and key (none unless a test sets one).</summary>
        public static IDictionary<(string section, string key), int> IniIntegers { get; } = new Dictionary<(string, string), int>();

        public static int ReadRevitIniInteger(string section, string key, int defaultValue) =>
            IniIntegers.TryGetValue((section, key), out var value) ? value : defaultValue;

        /// <summary>Stand-in plumbing: the string values of the host's ini file, by section and key (none unless a test sets one).</summary>
        public static IDictionary<(string section, string key), string> IniStrings { get; } = new Dictionary<(string, string), string>();

        /// <summary>A string of the host's ini file; empty when it has none.</summary>
        public static string ReadRevitIniString(string section, string key) =>
            IniStrings.TryGetValue((section, key), out var value) ? value : string.Empty;

        /// <summary>Sets a string of the host's ini file (the stand-in keeps it for this process).</summary>
        public static void WriteRevitIniString(string section, string key, string value) => IniStrings[(section, key)] = value;

        /// <summary>Stand-in plumbing: raises ApplicationInitialized, with the application as the sender; returns what each failing handler threw.</summary>
        public IList<Exception> RaiseApplicationInitialized()
        {
            var failures = new List<Exception>();
            foreach (EventHandler<ApplicationInitializedEventArgs> handler in ApplicationInitialized?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    handler(this, new ApplicationInitializedEventArgs());
                }
                catch (Exception e)
                {
                    failures.Add(e);
                }
            }
            return failures;
        }

        /// <summary>Stand-in plumbing: raises ExtendedApiToConfigure with the host's own objects registered, then builds the services.</summary>
        public IList<ServiceDescriptor> RaiseExtendedApiToConfigure(ControlledApplication controlledApplication)
        {
            var services = new ServiceCollection();
            services.AddSingleton(this);
            services.AddSingleton(controlledApplication);
            var hostServices = services.Count;
            ExtendedApiToConfigure?.Invoke(this, new ExtendedApiToConfigureEventArgs(services));
            m_extendedApiServices = services.BuildServiceProvider();
            return services.Skip(hostServices).ToList();
        }

        /// <summary>The host's in-house debug warning: the stand-in prints it.</summary>
        public static void PostInHouseDbgWarn(string message, string owner, string date) => Console.WriteLine($"[debug warning] {message}");

        public static void PostInHouseDbgWarn(string message) => Console.WriteLine($"[debug warning] {message}");

        public static void PostInHouseDbgWarn(string message, string owner, string date, int line, string file) => Console.WriteLine($"[debug warning] {message}");

        /// <summary>The host's in-house debug note: the stand-in prints it.</summary>
        public static void PostInHouseDbgInfo(string message, string owner, string date, int line = 0, string file = null) => Console.WriteLine($"[debug info] {message}");

        /// <summary>Stand-in plumbing: the host's cloud browser asks for the hubs, a hub's projects, or a folder's contents.</summary>
        public void RaiseGetHubsRequested(GetHubsRequestedEventArgs args) => GetHubsRequested?.Invoke(this, args);

        public void RaiseGetProjectsRequested(GetProjectsRequestedEventArgs args) => GetProjectsRequested?.Invoke(this, args);

        public void RaiseGetFolderContentsRequested(GetFolderContentsRequestedEventArgs args) => GetFolderContentsRequested?.Invoke(this, args);

        /// <summary>Stand-in plumbing: raises DocumentOpening before the host opens a document.</summary>
        public void RaiseDocumentOpening(string pathName) => DocumentOpening?.Invoke(this, new DocumentOpeningEventArgs(pathName));

        /// <summary>Stand-in plumbing: raises DocumentSavedAs after the host saved a document under a new name.</summary>
        public void RaiseDocumentSavedAs(Document document) => DocumentSavedAs?.Invoke(this, new DocumentSavedAsEventArgs(document));

        /// <summary>Stand-in plumbing: raises DocumentSavingAs, then DocumentSavedAs around a save under a new name or as a central model.</summary>
        public void RaiseDocumentSavingAs(Document document, string pathName, bool isSavingAsCentralFile) =>
            DocumentSavingAs?.Invoke(this, new DocumentSavingAsEventArgs { Document = document, PathName = pathName, IsSavingAsCentralFile = isSavingAsCentralFile });

        public void RaiseDocumentSavedAs(Document document, bool isSavingAsCentralFile) =>
            DocumentSavedAs?.Invoke(this, new DocumentSavedAsEventArgs(document) { IsSavingAsCentralFile = isSavingAsCentralFile });

        /// <summary>Stand-in plumbing: opens a document in the session and raises DocumentOpened.</summary>
        public void RaiseDocumentOpened(Document document)
        {
            OpenDocuments.Add(document);
            DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(document));
        }

        /// <summary>Stand-in plumbing: raises DocumentClosing and closes the document.</summary>
        public void RaiseDocumentClosing(Document document)
        {
            DocumentClosing?.Invoke(this, new DocumentClosingEventArgs(document));
            OpenDocuments.Remove(document);
        }

        /// <summary>Stand-in plumbing: raises DocumentSaving, then DocumentSaved around the host's save.</summary>
        public void RaiseDocumentSaving(Document document) => DocumentSaving?.Invoke(this, new DocumentSavingEventArgs(document));

        public void RaiseDocumentSaved(Document document) => DocumentSaved?.Invoke(this, new DocumentSavedEventArgs(document));

        internal void RaiseDocumentChanged(DocumentChangedEventArgs args)
        {
            DocumentChanged?.Invoke(this, args);
            // The project browser's tree no longer matches the document: the browser tells so.
            if (!Autodesk.Revit.UI.ProjectBrowserDataProvider.IsBrowserDataClean(args.GetDocument()))
            {
                RaiseProjectBrowserDataChanged(args.GetDocument(), false, false);
            }
        }

        /// <summary>Stand-in plumbing: the project browser's tree, or only its status, changed.</summary>
        public void RaiseProjectBrowserDataChanged(Document document, bool isStatusChanged, bool shouldScroll) =>
            ProjectBrowserDataChanged?.Invoke(this, new ProjectBrowserDataChangedEventArgs(document, isStatusChanged, shouldScroll));
        public event EventHandler<DocumentCreatingEventArgs> DocumentCreating;
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;
        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs;
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;
        public event EventHandler<LinkedResourceOpenedEventArgs> LinkedResourceOpened;
        public event EventHandler<LinkedResourceOpeningEventArgs> LinkedResourceOpening;
        public event EventHandler<DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral;
        public event EventHandler<DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral;
        public event EventHandler<FamilyLoadingIntoDocumentEventArgs> FamilyLoadingIntoDocument;
        public event EventHandler<FamilyLoadedIntoDocumentEventArgs> FamilyLoadedIntoDocument;
        /// <summary>Stand-in plumbing: raises the family-loading pair around a family's load into a document.</summary>
        public void RaiseFamilyLoadingIntoDocument(Document document, string familyName) => FamilyLoadingIntoDocument?.Invoke(this, new FamilyLoadingIntoDocumentEventArgs(document, familyName));
        public void RaiseFamilyLoadedIntoDocument(Document document, string familyName, ElementId originalFamilyId, ElementId newFamilyId) =>
            FamilyLoadedIntoDocument?.Invoke(this, new FamilyLoadedIntoDocumentEventArgs(document, familyName, originalFamilyId, newFamilyId));
        /// <summary>The current user's data folder of the host.</summary>
        public string CurrentUsersDataFolderPath => System.IO.Path.Combine(System.IO.Path.GetTempPath(), "HostUserData");
        /// <summary>Stand-in plumbing: raises DocumentClosed after a document has closed.</summary>
        public void RaiseDocumentClosed(int documentId) => DocumentClosed?.Invoke(this, new DocumentClosedEventArgs { DocumentId = documentId });
        /// <summary>Stand-in plumbing: raises the synchronize-with-central pair around a synchronization.</summary>
        public bool RaiseDocumentSynchronizingWithCentral(Document document)
        {
            var args = new DocumentSynchronizingWithCentralEventArgs { Document = document };
            DocumentSynchronizingWithCentral?.Invoke(this, args);
            return !args.IsCancelled();
        }
        public void RaiseDocumentSynchronizedWithCentral(Document document) => DocumentSynchronizedWithCentral?.Invoke(this, new DocumentSynchronizedWithCentralEventArgs { Document = document });
        public event EventHandler<WorksharedOperationProgressChangedEventArgs> WorksharedOperationProgressChanged;
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        /// <summary>Stand-in plumbing: reports the progress of a worksharing operation as the host does.</summary>
        public void RaiseWorksharedOperationProgressChanged(WorksharedOperationProgressChangedEventArgs args) => WorksharedOperationProgressChanged?.Invoke(this, args);
        /// <summary>Stand-in plumbing: reports the progress of a long operation as the host does.</summary>
        public void RaiseProgressChanged(ProgressChangedEventArgs args) => ProgressChanged?.Invoke(this, args);
    }
}
