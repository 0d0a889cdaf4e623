/*
 * Tests the model browser add-in inside a test host, with the cloud configuration served locally.
 * The tests check that it binds its commands, enables or disables them by document state, saves
 * models before collaborating, passes UI events on to page observers, and opens local or cloud
 * models. The constructor gives each test its own temporary journal and project folder, a running
 * config server and a host session. It then redirects Console so that dialog text can be asserted.
 * Dispose restores every shared setting, because later tests reuse the same process-wide
 * singletons and statics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.CloudWorksharing.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Collaborate;
using Autodesk.Revit.UI;
using CloudConfigService;
using Host;
using ModelBrowser;
using RevitFileInfo = ModelBrowser.RevitFileInfo;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Part 061, the model browser, started with the cloud parts it builds on (configuration, clients, document management,
    /// entitlement server). Its home page and windows are WPF: under Mono its jobs run up to them.
    /// </summary>
    [Collection("CloudConfiguration")]
    public class ModelBrowserTests : IDisposable
    {
        /// <summary>
        /// Holds the host's startup log, written while the add-ins load; the first test reads
        /// command bindings, waypoints and load failures from it.
        /// </summary>
        private readonly StringWriter m_output = new StringWriter();
        /// <summary>
        /// Receives everything written to Console after construction, which is where dialog text
        /// such as the cancelled sign-in and error messages appears.
        /// </summary>
        private readonly StringWriter m_shown = new StringWriter();
        /// <summary>
        /// Kept so Dispose can put the real console back; otherwise later tests would write into
        /// this test's writer.
        /// </summary>
        private readonly TextWriter m_console = Console.Out;
        private readonly string m_journal = Path.GetTempFileName();
        private readonly string m_oldJournal = Autodesk.Revit.ApplicationServices.Journal.FilePath;
        /// <summary>
        /// A unique folder per test instance, named with a hyphen-free GUID; it becomes the
        /// ProjectPath, so the collaborate test expects a new model to be saved here as Test.rvt.
        /// </summary>
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "modelbrowser-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly ConfigServer m_config;
        private readonly HostSession m_session;

        public ModelBrowserTests()
        {
            // Set before the host starts so that startup entries also go to this test's journal.
            Autodesk.Revit.ApplicationServices.Journal.FilePath = m_journal;
            // The ProjectPath entry decides where a model without a path is saved when a command
            // needs it on disk.
            Autodesk.Revit.ApplicationServices.Application.WriteRevitIniString("Directories", "ProjectPath", m_folder);
            // Started before the host session; the stack type and region addresses the utility
            // reports come from what this server serves.
            m_config = CloudConfigurationTests.Serve(CloudConfigurationTests.Config());
            // Loads only the listed add-ins, with their log captured in m_output.
            m_session = TestHost.Start(m_output, CloudConfigurationTests.Manifest, "Autodesk.Revit.CloudWorksharing.Clients",
                "Autodesk.Revit.CloudWorksharing.ModelData", "Autodesk.Revit.CloudWorksharing.ModelEditingPermissions", "Autodesk.Revit.CloudWorksharing.DocumentManagement",
                "EntitlementDB", "ModelBrowser");
            // Redirected only after the host has started, which keeps the startup log and later UI
            // messages apart.
            Console.SetOut(m_shown);
        }

        public void Dispose()
        {
            Console.SetOut(m_console);
            // Sign-in state lives on a shared singleton, and the cloud open test sets it to true,
            // so it is reset here for the next test.
            AdWebServicesBase.GetInstance().LoggedIn = false;
            m_session.Dispose();
            m_config.Dispose();
            Autodesk.Revit.ApplicationServices.Application.WriteRevitIniString("Directories", "ProjectPath", string.Empty);
            Autodesk.Revit.ApplicationServices.Journal.FilePath = m_oldJournal;
            File.Delete(m_journal);
            // Recursive delete, because the tests save models into this folder.
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Re-read on each access so assertions see entries written since the last read.
        /// </summary>
        private string Journal => File.ReadAllText(m_journal);

        /// <summary>
        /// Opens the given model description, or the host's default model when none is given.
        /// </summary>
        private UIDocument Open(JObject model = null) => m_session.Open(model ?? TestHost.Model());

        [Fact]
        public void StartBindsTheCommandsAndSendsItsFirstAnalyticsUpToTheHomePage()
        {
            // The log was captured during construction, so no command needs to run before these
            // checks.
            var log = m_output.ToString();
            foreach (var command in new[] { "ID_REVIT_FILE_SAVE_AS_CLOUD_MODEL", "ID_COLLABORATE", "ID_COLLABORATE_360", "ID_FILE_OPEN_CLOUD_MODEL" })
            {
                Assert.Contains("binds command " + command, log);
            }
            Assert.IsType<CloudModelUIServer>(EntitlementExternalServiceUtils.CloudModelUIServer);
            Assert.Contains("waypoint Rvt.ModelBrowser;Rvt.Attr.ModelBrowserEnabled=True;Rvt.Attr.RecentFileEnabled=True", log);
            // The home page is WPF; the service clients wait for part 017's data operations service.
            Assert.Contains("application initialized: a handler failed: Could not load file or assembly 'PresentationFramework", log);
            Assert.Contains("Unable to resolve service for type 'Autodesk.Revit.CloudWorksharing.UI.ICloudWorksharingDataOperationsUiService'", log);
            // Even with a document open, the cloud open command reports disabled.
            Open();
            Assert.Equal("disabled", m_session.Run("ID_FILE_OPEN_CLOUD_MODEL"));
        }

        [Fact]
        public void SaveAsCloudModelAsksForASignInFirst()
        {
            var document = Open().Document;
            // The command runs, but the sign-in dialog is cancelled, so the model stays local.
            Assert.Equal("executed", m_session.Run("ID_REVIT_FILE_SAVE_AS_CLOUD_MODEL"));
            Assert.Contains("[sign-in dialog] cancelled", m_shown.ToString());
            Assert.False(document.IsModelInCloud);

            // Only a local project model may be saved as a cloud model.
            var family = TestHost.Model();
            // Marking the model as a family makes the command unavailable.
            family["familyDocument"] = true;
            Open(family);
            Assert.Equal("disabled", m_session.Run("ID_REVIT_FILE_SAVE_AS_CLOUD_MODEL"));
            var cloud = TestHost.Model();
            // A central with cloud set, a region and both GUIDs describes a model already in the
            // cloud.
            cloud["central"] = JObject.Parse("{'cloud':true,'region':'US','projectGuid':'" + Guid.NewGuid() + "','modelGuid':'" + Guid.NewGuid() + "'}");
            Open(cloud);
            Assert.Equal("disabled", m_session.Run("ID_REVIT_FILE_SAVE_AS_CLOUD_MODEL"));
        }

        [Fact]
        public void CollaborateSavesANewModelThenRunsUpToItsWindow()
        {
            var document = Open().Document;
            // The new model has no path, so collaborating first saves it into the ProjectPath
            // folder; the later collaboration step throws, which is journaled and leaves the
            // initialisation flag false.
            Assert.Equal("executed", m_session.Run("ID_COLLABORATE"));
            Assert.Contains("Model not saved", m_shown.ToString());
            Assert.Equal(Path.Combine(m_folder, "Test.rvt"), document.PathName);
            Assert.True(File.Exists(document.PathName));
            Assert.Contains("Collaborate: bindingCollaborateCmd_Executed: an exception occurred", Journal);
            Assert.Contains("Collaboration failed", m_shown.ToString());
            Assert.False(CollaborateInitialionInterface.CollaborateInitialionFlag);

            // Not in viewer mode, nor with the ribbon's collaboration switched off, nor on a workshared model.
            m_session.UIApplication.IsViewerModeActive = true;
            Assert.Equal("disabled", m_session.Run("ID_COLLABORATE"));
            m_session.UIApplication.IsViewerModeActive = false;
            // A static switch shared by later tests, so finally restores it even if the assertion
            // fails.
            DebugModeInterface.EnableCollaborationInRibbon = false;
            try
            {
                Assert.Equal("disabled", m_session.Run("ID_COLLABORATE"));
            }
            finally
            {
                DebugModeInterface.EnableCollaborationInRibbon = true;
            }
            // Done last so that the earlier checks run against a non-workshared document.
            document.IsWorkshared = true;
            Assert.Equal("disabled", m_session.Run("ID_COLLABORATE"));
        }

        [Fact]
        public void CollaborateInTheCloudSavesTheWorksharedModelThenAsksForASignIn()
        {
            var path = Path.Combine(m_folder, "Tower.rvt");
            // A model with one wall element, so an edit has something to change.
            var model = TestHost.Model(JObject.FromObject(new { id = 1, @class = "Element", name = "Wall" }));
            model["path"] = path;
            // Forward slashes keep backslashes out of the JSON string, where they would have to be
            // escaped; the central is the model's own file.
            model["central"] = JObject.Parse("{'path':'" + path.Replace("\\", "/") + "'}");
            var document = Open(model).Document;
            // The edit makes the document modified, which lets the test show that the command
            // saved it.
            using (var transaction = new Transaction(document, "Edit"))
            {
                transaction.Start();
                document.GetElement(new ElementId(1)).Name = "Core wall";
                transaction.Commit();
            }
            Assert.True(document.IsModified);
            Assert.Equal("executed", m_session.Run("ID_COLLABORATE_360"));
            Assert.False(document.IsModified);
            Assert.True(File.Exists(path));
            Assert.Contains("[sign-in dialog] cancelled", m_shown.ToString());
            Assert.False(document.IsModelInCloud);

            // A model that is not workshared collaborates through the plain command.
            Open();
            Assert.Equal("disabled", m_session.Run("ID_COLLABORATE_360"));
        }

        [Fact]
        public void DocumentThemeAndOptionChangesReachThePageObservers()
        {
            var observer = new Observer();
            EventDispatcher.Instance.AddObserver(observer);
            try
            {
                Open();
                m_session.UIApplication.RaiseThemeChanged(UITheme.Dark);
                m_session.UIApplication.RaiseUserInterfaceOptionsChanged();
                m_session.UIApplication.RaiseRecentPinStatusChanged();
                m_session.UIApplication.RaiseProjectVisibilityOptionsChanged();
                // Opening raises RecentFileChanged; UI option and pin changes also map to
                // RecentFileChanged, theme changes carry the theme, and project visibility maps to
                // ProjectsChanged.
                Assert.Equal(new[] { "RecentFileChanged", "ThemeChanged:Dark", "RecentFileChanged", "RecentFileChanged", "ProjectsChanged" }, observer.Events);
            }
            finally
            {
                EventDispatcher.Instance.RemoveObserver(observer);
                // The dark theme event changed the shared current theme, so it is set back.
                UIThemeManager.CurrentTheme = UITheme.Light;
            }
        }

        [Fact]
        public void OpeningALocalModelOpensItsFileAndAMissingOneRefreshesTheRecentFiles()
        {
            // Built through the extended API services so that it uses this recording service.
            var utility = m_session.Application.CreateInstanceWithExtendedApiServices<Utility>(new DataOperations());
            var path = Path.Combine(m_folder, "Annex.json");
            File.WriteAllText(path, TestHost.Model().ToString());
            // For a local file the Id is the path; here it is a JSON model description written
            // just above.
            utility.OpenModel(m_session.UIApplication, "open", new RevitFileInfo { Id = path });
            Assert.Equal(path, m_session.ActiveUIDocument.Document.PathName);

            var observer = new Observer();
            EventDispatcher.Instance.AddObserver(observer);
            try
            {
                // A missing path shows an error message and raises exactly one RecentFileChanged.
                utility.OpenModel(m_session.UIApplication, "open", new RevitFileInfo { Id = Path.Combine(m_folder, "Gone.rvt") });
                Assert.Contains("The selected file cannot be opened.", m_shown.ToString());
                Assert.Equal(new[] { "RecentFileChanged" }, observer.Events);
            }
            finally
            {
                EventDispatcher.Instance.RemoveObserver(observer);
            }
        }

        [Fact]
        public void CloudModelsOpenThroughTheDataOperationsServiceOnlyWhenSignedIn()
        {
            var operations = new DataOperations();
            var utility = m_session.Application.CreateInstanceWithExtendedApiServices<Utility>(operations);
            var project = Guid.NewGuid();
            var model = Guid.NewGuid();
            var file = new RevitFileInfo { Region = "US", ProjectGuid = project.ToString(), ModelGuid = model.ToString(), ModelType = "multiuser", DisplayName = "Tower", DisplayVersion = 4, DisplayTime = "2026-01-02" };
            utility.OpenModel(m_session.UIApplication, "openWithAllWorksets", file);
            // Not signed in: the service is never called and the sign-in dialog is cancelled.
            Assert.Empty(operations.Calls);
            Assert.Contains("[sign-in dialog] cancelled", m_shown.ToString());

            AdWebServicesBase.GetInstance().LoggedIn = true;
            utility.OpenModel(m_session.UIApplication, "openWithAllWorksets", file);
            utility.OpenModel(m_session.UIApplication, "openAndAuditPreviousCloudVersion", file);
            // The action names become options: openWithAllWorksets opens all worksets without
            // audit, while the previous-version action audits and passes the file's
            // DisplayVersion, 4, as the version.
            Assert.Equal(new[] { $"open US {project} {model} multiuser Tower OpenAllWorksets audit=False", $"version US {project} {model} 4 Tower 2026-01-02 audit=True" }, operations.Calls);
            // The audit was asked first.
            Assert.Contains("Auditing a model may take a long time.", m_shown.ToString());
        }

        [Fact]
        public void TheStackAndTheRegionsAddressesComeFromTheCloudConfiguration()
        {
            var utility = m_session.Application.CreateInstanceWithExtendedApiServices<Utility>(new DataOperations());
            Assert.Equal(C4RStackType.local, utility.GetC4RStackType());
            var gateways = utility.getC4RGatewayUrlPerRegionMap();
            Assert.Equal("https://gateway.eu.example", gateways["EMEA"]);
            // The keys keep the configured order.
            Assert.Equal(new[] { "GLOBAL", "US", "EMEA", "FEDRAMP" }, gateways.Keys.ToArray());
            Assert.Equal("http://localhost:48086", utility.getC4RModelUrlPerRegionMap()["US"]);
            Assert.Equal("http://localhost:48086", utility.getC4RVersioningUrl());
            // No region names a docs service: the first region's failure leaves the map empty and is journaled.
            Assert.Empty(utility.getDocsUrlPerRegionMap());
            Assert.Contains("Failed to getDocsUrlPerRegionMap", Journal);
        }

        /// <summary>
        /// Records each event as a single string so whole sequences can be compared.
        /// </summary>
        private class Observer : IEventObserver
        {
            public Guid Id { get; } = Guid.NewGuid();
            public List<string> Events { get; } = new List<string>();

            /// <summary>
            /// Joins parameters with colons, for example ThemeChanged and Dark become
            /// "ThemeChanged:Dark".
            /// </summary>
            public void HandleEvent(params object[] parameters) => Events.Add(string.Join(":", parameters));
        }

        /// <summary>The tests' data operations service: part 017's is not built; it keeps what it was asked to open.</summary>
        private class DataOperations : ICloudWorksharingDataOperationsUiService
        {
            /// <summary>
            /// Calls are kept in the order received.
            /// </summary>
            public List<string> Calls { get; } = new List<string>();

            /// <summary>
            /// Records the region, both GUIDs, model type, name, workset option and audit flag read
            /// from the open options.
            /// </summary>
            public void OpenModel(string region, Guid projectGuid, Guid modelGuid, string modelType, string displayName, OpenOptions oopts) =>
                Calls.Add($"open {region} {projectGuid} {modelGuid} {modelType} {displayName} {oopts.GetOpenWorksetsConfiguration().Option} audit={oopts.Audit}");

            /// <summary>
            /// Records the version, name, display time and audit flag; the model type and display
            /// version are not recorded.
            /// </summary>
            public void OpenModelAtVerison(string region, Guid projectGuid, Guid modelGuid, string modelType, int version, string displayName,
                string displayTime, int displayVersion, OpenOptions oopts) =>
                Calls.Add($"version {region} {projectGuid} {modelGuid} {version} {displayName} {displayTime} audit={oopts.Audit}");
        }
    }
}
