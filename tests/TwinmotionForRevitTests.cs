/*
 * Runs the link add-in in a fresh host session per fact against a throwaway machine layout under
 * the temp folder, then checks the scenes, journal lines and button text it produces. The
 * constructor builds the layout: an engine folder named by a registry value, a viewer version
 * folder with a shell script as its executable and two library assets, and environment variables
 * pointing the add-in at the viewer root and the scene cache; Dispose removes all of it. The
 * add-in keeps its initialization and found version in statics, so the constructor and
 * ResetVersion clear them by reflection. Lobby supplies the model each fact opens, and Scene is
 * where synchronizing is expected to write it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Autodesk.Revit.DB;
using Host;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Part 087: the direct link commands bound over the host's own, the substitution parameter's button, through the start. A
    /// machine of the test: an engine folder named in the registry, an installed viewer version (a script that notes what it opens)
    /// with a library of two assets, and a folder the scenes go to.
    /// </summary>
    public class TwinmotionForRevitTests : IDisposable
    {
        /// <summary>
        /// Registry path of the engine entry; its RevitEngineDir value is set in the constructor
        /// and deleted in Dispose and in the no-engine fact.
        /// </summary>
        private const string EngineKey = @"Software\Wow6432Node\EpicGames\Unreal Engine";
        /// <summary>
        /// Debug mode that lets initialization pass the graphics card check; the last fact removes
        /// it to make that check fail.
        /// </summary>
        private const string IgnoreGpu = "IgnoreGPUCompatibilityCheckForDatasmithRevitExporterInitialization";
        /// <summary>
        /// A new Guid per instance keeps each fact's folders apart, since xUnit makes a new
        /// instance for every fact.
        /// </summary>
        private readonly string m_root = Path.Combine(Path.GetTempPath(), "link-" + Guid.NewGuid().ToString("N"));
        private readonly string m_cache;
        private readonly string m_library;

        public TwinmotionForRevitTests()
        {
            m_cache = Path.Combine(m_root, "cache");
            foreach (var folder in new[] { "Binaries", "Content", "Shaders" })
            {
                Directory.CreateDirectory(Path.Combine(m_root, "engine", folder));
            }
            // The installed version is a folder named after it under the viewer root; the library
            // and the executable sit inside it.
            var version = Directory.CreateDirectory(Path.Combine(m_root, "viewer", "2025.1")).FullName;
            m_library = Directory.CreateDirectory(Path.Combine(version, "Library", "TXT_Objects", "TXT_Home")).FullName;
            File.WriteAllText(Path.Combine(m_library, "Sofa Leather.asset"), "");
            File.WriteAllText(Path.Combine(m_library, "Armchair.asset"), "");
            var viewer = Path.Combine(version, "Viewer.exe");
            // The script writes its first argument to opened.txt under the root, which is how the
            // open fact learns which scene was passed.
            File.WriteAllText(viewer, $"#!/bin/sh\necho \"$1\" > {m_root}/opened.txt\n");
            // The script needs the execute bit to be started as a process.
            System.Diagnostics.Process.Start("chmod", "+x " + viewer).WaitForExit();
            using (var key = Registry.LocalMachine.CreateSubKey(EngineKey))
            {
                key.SetValue("RevitEngineDir", Path.Combine(m_root, "engine"));
            }
            Environment.SetEnvironmentVariable("DATASMITH_VIEWER_ROOT", Path.Combine(m_root, "viewer"));
            Environment.SetEnvironmentVariable("DATASMITH_DIRECTLINK_CACHE", m_cache);
            // Added for every fact so initialization passes on a machine without a suitable
            // graphics card.
            Autodesk.Revit.ApplicationServices.Application.DebugModes.Add(IgnoreGpu);
            Autodesk.Revit.ApplicationServices.Application.DebugModes.Add("EnableDatasmithRevitExporterVerboseLogging");
            // The add-in initializes once a process and caches the version it found, as in one host session: each test is a session.
            var part = Assembly.LoadFrom(Path.Combine(HostSession.AddInsFolder, "TwinmotionForRevit.dll"));
            // Initialized and tmVersion are reset so this session initializes again and looks up
            // the version afresh.
            part.GetType("TwinmotionForRevit.DatasmithSetup").GetProperty("Initialized").SetValue(null, false);
            part.GetType("TwinmotionForRevit.TwinmotionApplication").GetField("tmVersion", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        public void Dispose()
        {
            // false: no error if the key is already gone, as after the no-engine fact.
            Registry.LocalMachine.DeleteSubKeyTree(EngineKey, false);
            Autodesk.Revit.ApplicationServices.Application.DebugModes.Clear();
            Environment.SetEnvironmentVariable("DATASMITH_VIEWER_ROOT", null);
            Environment.SetEnvironmentVariable("DATASMITH_DIRECTLINK_CACHE", null);
            Directory.Delete(m_root, true);
        }

        /// <summary>
        /// Project info carries the substitution switch; then a 3D view, a plan view, a furniture
        /// type (3) holding the substitution asset, an instance (4) of that type and a wall (6), of
        /// which only the instance and wall have points.
        /// </summary>
        private static JObject Lobby(bool substitution = true, Guid? asset = null)
        {
            var model = TestHost.Model(
                JObject.FromObject(new { id = 7, @class = "ProjectInfo", name = "Lobby", parameters = new { DatasmithSubstitutionEnabled = substitution } }),
                JObject.FromObject(new { id = 1, @class = "View3D", category = "OST_Views", name = "{3D}" }),
                JObject.FromObject(new { id = 2, @class = "View", category = "OST_Views", name = "Level 1" }),
                JObject.FromObject(new { id = 3, @class = "Element", category = "OST_Furniture", name = "Sofa 2000",
                    parameters = new { DatasmithRenderingSubstitution = asset?.ToString() } }),
                JObject.FromObject(new { id = 4, @class = "FamilyInstance", category = "OST_Furniture", name = "Sofa", parameters = new { TypeId = 3 },
                    points = new[] { new[] { 2.0, 3.0, 0.0 } } }),
                JObject.FromObject(new { id = 6, @class = "Element", category = "OST_Walls", name = "Wall 1", points = new[] { new[] { 0.0, 0.0, 0.0 } } }));
            // Id 1, the {3D} view, is active and the type (3) is selected.
            model["title"] = "Lobby";
            model["activeView"] = 1;
            model["selection"] = new JArray(3);
            // Binds the substitution parameter to furniture types as an external button on the
            // type; the guid is passed as given.
            model["parameterBindings"] = JArray.FromObject(new[] { new { name = "Rendering Substitution", guid = "A349D65E-E07E-4959-9CFD-CE3AB4245AA4",
                dataType = "spec:externalButton", type = true, categories = new[] { "OST_Furniture" } } });
            return model;
        }

        /// <summary>The id the library gives an asset: from its place in the library.</summary>
        private static Guid AssetId(string relative)
        {
            // The 16-byte MD5 of the path's UTF-8 bytes fills the Guid directly, so the same
            // relative path always yields the same id.
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(relative)));
            }
        }

        /// <summary>
        /// Fixed cache path where the scene of the Lobby's 3D view is expected.
        /// </summary>
        private string Scene => Path.Combine(m_cache, "Lobby_{3D}.udatasmith");

        [Fact]
        public void SynchronizeWritesTheSyncedViewsModelElementsForTheReceivingProgram()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "TwinmotionForRevit"))
            {
                session.Open(Lobby());
                Assert.Equal("executed", session.Run("ID_TWINMOTION_DIRECT_LINK_SYNCHRONIZE"));
            }
            // The scene file is XML; converting it to JSON lets its Actor elements be read through
            // JObject indexing.
            var actors = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeXNode(System.Xml.Linq.XDocument.Load(Scene)))["DatasmithUnrealScene"]["Actor"];
            // Only the instance and the wall, the elements with points, become actors; the type
            // and views do not.
            Assert.Equal(new[] { "Sofa", "Wall 1" }, actors.Select(a => (string)a["@label"]));
            Assert.Contains("binds command ID_TWINMOTION_SUB_SETTINGS", output.ToString());
            Assert.Contains("Initialized successfully.", output.ToString());
        }

        [Fact]
        public void OpenStartsTheInstalledVersionOnTheSyncedScene()
        {
            using (var session = TestHost.Start(new StringWriter(), "TwinmotionForRevit"))
            {
                session.Open(Lobby());
                Assert.Equal("executed", session.Run("ID_OPEN_IN_TWINMOTION"));
            }
            // The script runs as a separate process, so its file is polled for up to 50 × 100 ms =
            // 5 s.
            for (var wait = 0; wait < 50 && !File.Exists(Path.Combine(m_root, "opened.txt")); wait++) System.Threading.Thread.Sleep(100);
            Assert.Equal(Scene, File.ReadAllText(Path.Combine(m_root, "opened.txt")).Trim());
        }

        [Fact]
        public void ExportWritesTheSceneBesideTheModelWithTheTypesSubstitution()
        {
            // Relative path with forward slashes, the same form AssetId hashes for the library's
            // assets.
            var asset = AssetId("TXT_Objects/TXT_Home/Armchair.asset");
            var model = Lobby(asset: asset);
            // With a path on the model, export writes its scene in the same folder as Lobby.rvt.
            model["path"] = Path.Combine(m_root, "Lobby.rvt");
            using (var session = TestHost.Start(new StringWriter(), "TwinmotionForRevit"))
            {
                session.Open(model);
                Assert.Equal("executed", session.Run("ID_TWINMOTION_EXPORT_TO_DATASMITH_FILE"));
            }
            // The type's substitution asset appears in the exported scene as its guid.
            Assert.Contains($"guid=\"{asset}\"", File.ReadAllText(Path.Combine(m_root, "Lobby_{3D}.udatasmith")));
            // The export needs neither a graphics card nor an installed version: no link was set up for it to sync.
            Assert.False(File.Exists(Scene));
        }

        [Fact]
        public void AutoSyncWritesTheSceneAgainWhenTheModelChangesUntilItIsTurnedOff()
        {
            using (var session = TestHost.Start(new StringWriter(), "TwinmotionForRevit"))
            {
                session.Open(Lobby());
                Assert.Equal("executed", session.Run("ID_TWINMOTION_DIRECT_LINK_AUTOSYNC_ENABLE"));
                // Enabled once: the same command is now disabled, and its opposite enabled.
                Assert.Equal("disabled", session.Run("ID_TWINMOTION_DIRECT_LINK_AUTOSYNC_ENABLE"));
                // The rename commits and then idles, after which auto sync has rewritten the
                // scene.
                Rename(session, 6, "Wall North");
                Assert.Contains("Wall North", File.ReadAllText(Scene));
                Assert.Equal("executed", session.Run("ID_TWINMOTION_DIRECT_LINK_AUTOSYNC_DISABLE"));
                Rename(session, 6, "Wall South");
                // Once disabled, the scene keeps the earlier name.
                Assert.DoesNotContain("Wall South", File.ReadAllText(Scene));
            }
        }

        /// <summary>
        /// Renames inside its own transaction, then idles the session so change handling can run
        /// before the caller reads the scene.
        /// </summary>
        private static void Rename(HostSession session, long id, string name)
        {
            var document = session.ActiveUIDocument.Document;
            using (var transaction = new Transaction(document, "Rename"))
            {
                transaction.Start();
                document.GetElement(new ElementId(id)).Name = name;
                transaction.Commit();
            }
            session.Idle();
        }

        [Fact]
        public void ConnectionsMessagesAndSettingsShowTheLinksState()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "TwinmotionForRevit"))
            {
                session.Open(Lobby());
                // Synchronizes first, so the connection, message and settings commands have a
                // synced view to report.
                session.Run("ID_TWINMOTION_DIRECT_LINK_SYNCHRONIZE");
                Assert.Equal("executed", session.Run("ID_TWINMOTION_DIRECT_LINK_CONNECTIONS"));
                Assert.Equal("executed", session.Run("ID_TWINMOTION_MESSAGES"));
                Assert.Equal("executed", session.Run("ID_TWINMOTION_SETTINGS"));
            }
            var journal = output.ToString();
            // Doubled braces in the interpolated strings give a literal {3D}.
            Assert.Contains($"ID_TWINMOTION_DIRECT_LINK_CONNECTIONS. Result: Succeeded. Message: {{3D}} (active) -> {Scene}", journal);
            // Two elements: the sofa instance and the wall.
            Assert.Contains($"Synced 2 elements of '{{3D}}' to {Scene}.", journal);
            Assert.Contains("ID_TWINMOTION_SETTINGS. Result: Succeeded. Message: Synced view: {3D}", journal);
        }

        [Fact]
        public void SubstitutionSettingsRunUpToTheirWindowOnlyWithAnInstalledVersion()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "TwinmotionForRevit"))
            {
                // With substitution off the command still reaches its window, whose failure
                // surfaces as an exception naming PresentationFramework.
                session.Open(Lobby(substitution: false));
                session.Run("ID_TWINMOTION_SUB_SETTINGS");
                Assert.Contains("Exception executing command 'ID_TWINMOTION_SUB_SETTINGS'", output.ToString());
                Assert.Contains("PresentationFramework", output.ToString());
            }
            // With no viewer root and the cached version cleared, no installed version is found
            // and the command reports a failure instead of throwing.
            Environment.SetEnvironmentVariable("DATASMITH_VIEWER_ROOT", null);
            ResetVersion();
            output = new StringWriter();
            using (var session = TestHost.Start(output, "TwinmotionForRevit"))
            {
                session.Open(Lobby(substitution: false));
                session.Run("ID_TWINMOTION_SUB_SETTINGS");
            }
            Assert.Contains("Command 'ID_TWINMOTION_SUB_SETTINGS' failed:", output.ToString());
            Assert.DoesNotContain("Exception executing command", output.ToString());
        }

        /// <summary>
        /// Same reset as in the constructor, for a second session within one fact after the
        /// environment changed.
        /// </summary>
        private static void ResetVersion() =>
            Assembly.LoadFrom(Path.Combine(HostSession.AddInsFolder, "TwinmotionForRevit.dll")).GetType("TwinmotionForRevit.TwinmotionApplication")
                .GetField("tmVersion", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

        [Fact]
        public void TheTypesSubstitutionButtonShowsItsAssetOnlyWhereSubstitutionIsOn()
        {
            var asset = AssetId("TXT_Objects/TXT_Home/Sofa Leather.asset");
            using (var session = TestHost.Start(new StringWriter(), "TwinmotionForRevit"))
            {
                session.Open(Lobby(asset: asset));
                // The button shows the asset's file name without its extension.
                Assert.Equal("Rendering Substitution = Sofa Leather", session.Run("TYPE_PROPERTIES_EXTERNAL_BUTTONS"));
            }
            using (var session = TestHost.Start(new StringWriter(), "TwinmotionForRevit"))
            {
                session.Open(Lobby(asset: Guid.NewGuid()));
                // An asset the library doesn't hold shows as none.
                Assert.Equal("Rendering Substitution = <None>", session.Run("TYPE_PROPERTIES_EXTERNAL_BUTTONS"));
            }
            using (var session = TestHost.Start(new StringWriter(), "TwinmotionForRevit"))
            {
                session.Open(Lobby(substitution: false, asset: asset));
                // With substitution off on the project info, no external button is offered at all.
                Assert.Equal("no external buttons", session.Run("TYPE_PROPERTIES_EXTERNAL_BUTTONS"));
            }
        }

        [Fact]
        public void NoLinkIsSetUpWithoutAGraphicsCardOrAnEngine()
        {
            // Without this debug mode the graphics card check runs and fails, so no scene is
            // written.
            Autodesk.Revit.ApplicationServices.Application.DebugModes.Remove(IgnoreGpu);
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "TwinmotionForRevit"))
            {
                session.Open(Lobby());
                session.Run("ID_TWINMOTION_DIRECT_LINK_SYNCHRONIZE");
            }
            Assert.Contains("failed: GPU driver is not valid or compatible.", output.ToString());
            Assert.False(File.Exists(Scene));

            Autodesk.Revit.ApplicationServices.Application.DebugModes.Add(IgnoreGpu);
            // Second case: the graphics check is skipped again, but the engine registry key is
            // gone.
            Registry.LocalMachine.DeleteSubKeyTree(EngineKey, false);
            output = new StringWriter();
            using (var session = TestHost.Start(output, "TwinmotionForRevit"))
            {
                session.Open(Lobby());
                session.Run("ID_TWINMOTION_DIRECT_LINK_SYNCHRONIZE");
                // A failed initialization is not tried again in the same session.
                session.Run("ID_TWINMOTION_DIRECT_LINK_SYNCHRONIZE");
            }
            var journal = output.ToString();
            Assert.Contains("Skipping initialization because RevitEngineDir registry was not found.", journal);
            // Splitting on the message and subtracting one counts its occurrences: both
            // synchronize runs report the exporter isn't initialized.
            Assert.Equal(2, journal.Split(new[] { "'The scene exporter is not initialized.'" }, StringSplitOptions.None).Length - 1);
            // Skip(1) leaves one piece per occurrence of the initializing line; Single shows
            // initialization was attempted once across both runs.
            Assert.Single(journal.Split(new[] { "Initializing Datasmith\n" }, StringSplitOptions.None).Skip(1));
            Assert.False(File.Exists(Scene));
        }
    }
}
