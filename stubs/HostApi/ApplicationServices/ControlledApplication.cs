// Stand-in for the host's API: the application as add-ins see it while they start; its events are the application's.
using System;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class ControlledApplication
    {
        private readonly Application m_application;

        public ControlledApplication(Application application)
        {
            m_application = application;
        }

        public string VersionNumber => m_application.VersionNumber;

        /// <summary>The id of the add-in whose code runs: the host sets it from the add-in's manifest.</summary>
        public Autodesk.Revit.DB.AddInId ActiveAddInId { get; set; }
        public string CurrentUserAddinsLocation => m_application.CurrentUserAddinsLocation;
        public string AllUsersAddinsLocation => m_application.AllUsersAddinsLocation;
        public string VersionName => m_application.VersionName;
        public string VersionBuild => m_application.VersionBuild;
        public ProductType Product => m_application.Product;
        public string SubVersionNumber => m_application.SubVersionNumber;
        public LanguageType Language => m_application.Language;

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened { add => m_application.DocumentOpened += value; remove => m_application.DocumentOpened -= value; }
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing { add => m_application.DocumentClosing += value; remove => m_application.DocumentClosing -= value; }
        public event EventHandler<DocumentSavingEventArgs> DocumentSaving { add => m_application.DocumentSaving += value; remove => m_application.DocumentSaving -= value; }
        public event EventHandler<DocumentSavedEventArgs> DocumentSaved { add => m_application.DocumentSaved += value; remove => m_application.DocumentSaved -= value; }
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged { add => m_application.DocumentChanged += value; remove => m_application.DocumentChanged -= value; }
        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized { add => m_application.ApplicationInitialized += value; remove => m_application.ApplicationInitialized -= value; }
        public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs { add => m_application.DocumentSavedAs += value; remove => m_application.DocumentSavedAs -= value; }
        public event EventHandler<ProjectBrowserDataChangedEventArgs> ProjectBrowserDataChanged { add => m_application.ProjectBrowserDataChanged += value; remove => m_application.ProjectBrowserDataChanged -= value; }
        public event EventHandler<ExtendedApiToConfigureEventArgs> ExtendedApiToConfigure { add => m_application.ExtendedApiToConfigure += value; remove => m_application.ExtendedApiToConfigure -= value; }

        public void WriteJournalComment(string comment, bool addTimeStamp) => m_application.WriteJournalComment(comment, addTimeStamp);
        public string RecordingJournalFilename => m_application.RecordingJournalFilename;
        public System.Collections.Generic.IDictionary<string, string> GetLibraryPaths() => m_application.GetLibraryPaths();

        /// <summary>The current user's data folder for add-ins, beside the host's own user data.</summary>
        public string CurrentUsersAddinsDataFolderPath =>
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Autodesk", "Revit", "Addins", VersionNumber);

        /// <summary>Sends an analytics record: the stand-in keeps it in the journal, and nothing leaves this machine.</summary>
        public void SendAdpData(Autodesk.ADPDesktopSDK.Facets.Core core) => m_application.Journal.WriteLine("AdpData: " + core);

        public void SendAdpData(Autodesk.Revit.DB.AddInId addInId, Autodesk.ADPDesktopSDK.Facets.Core core) =>
            m_application.Journal.WriteLine($"AdpData: addin={addInId.GUID};{core}");

        public ServiceType GetExtendedApiService<ServiceType>() => m_application.GetExtendedApiService<ServiceType>();
        public bool IsJournalPlaying() => m_application.IsJournalPlaying();
        public string CurrentUsersDataFolderPath => m_application.CurrentUsersDataFolderPath;
        public event EventHandler<DocumentCreatingEventArgs> DocumentCreating { add => m_application.DocumentCreating += value; remove => m_application.DocumentCreating -= value; }
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated { add => m_application.DocumentCreated += value; remove => m_application.DocumentCreated -= value; }
        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs { add => m_application.DocumentSavingAs += value; remove => m_application.DocumentSavingAs -= value; }
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed { add => m_application.DocumentClosed += value; remove => m_application.DocumentClosed -= value; }
        public event EventHandler<LinkedResourceOpenedEventArgs> LinkedResourceOpened { add => m_application.LinkedResourceOpened += value; remove => m_application.LinkedResourceOpened -= value; }
        public event EventHandler<LinkedResourceOpeningEventArgs> LinkedResourceOpening { add => m_application.LinkedResourceOpening += value; remove => m_application.LinkedResourceOpening -= value; }
        public event EventHandler<DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral { add => m_application.DocumentSynchronizingWithCentral += value; remove => m_application.DocumentSynchronizingWithCentral -= value; }
        public event EventHandler<DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral { add => m_application.DocumentSynchronizedWithCentral += value; remove => m_application.DocumentSynchronizedWithCentral -= value; }
        public event EventHandler<FamilyLoadingIntoDocumentEventArgs> FamilyLoadingIntoDocument { add => m_application.FamilyLoadingIntoDocument += value; remove => m_application.FamilyLoadingIntoDocument -= value; }
        public event EventHandler<FamilyLoadedIntoDocumentEventArgs> FamilyLoadedIntoDocument { add => m_application.FamilyLoadedIntoDocument += value; remove => m_application.FamilyLoadedIntoDocument -= value; }
        public event EventHandler<WorksharedOperationProgressChangedEventArgs> WorksharedOperationProgressChanged { add => m_application.WorksharedOperationProgressChanged += value; remove => m_application.WorksharedOperationProgressChanged -= value; }
        public event EventHandler<DocumentOpeningEventArgs> DocumentOpening { add => m_application.DocumentOpening += value; remove => m_application.DocumentOpening -= value; }
    }
}
