/*
 * Tests for the coordination-model UI add-in, run through a scripted host that loads one or both
 * manifests, opens a model described in JSON and drives commands with strings passed to
 * session.Run, such as PICK_FILE, MANAGE_LINKS, SELECT and SNAP. Results are checked through the
 * external-service registry, the Manage Links server returned by Provider, the link manager's
 * queries and the host's log writer. The Model fixture holds a cloud link that starts unloaded and
 * a coordination-model shape, while Folder gives each test its own temp folder holding a site.nwd
 * file to link locally. Process-wide settings such as debug modes, ini integers, sign-in and
 * Console output are restored in finally blocks so later tests do not see them.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.CoordinationModelDB;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.UI;
using Host;
using Newtonsoft.Json.Linq;
using Xunit;
using RevitApplication = Autodesk.Revit.ApplicationServices.Application;

namespace Tests
{
    /// <summary>Part 056, coordination models on the UI side: its start, the add-link commands, the Manage Links tab, cloud links after sign-in, snaps.</summary>
    public class CoordinationModelUITests
    {
        /// <summary>
        /// Most tests load both manifests together; the test that loads only the UI manifest shows
        /// that without the data side no command gets bound.
        /// </summary>
        private static readonly string[] Manifests = { "Autodesk.CoordinationModelDB", "Autodesk.CoordinationModelUI" };

        /// <summary>A saved model with a view, a cloud link (not loaded) and a link instance's shape of 40 x 20.</summary>
        private static JObject Model(string folder) => new JObject
        {
            ["title"] = "Coordination",
            ["path"] = Path.Combine(folder, "tower.rvt"),
            ["activeView"] = 1,
            ["elements"] = new JArray
            {
                new JObject { ["id"] = 1, ["class"] = "View", ["category"] = "OST_Views", ["name"] = "Level 1" },
                new JObject
                {
                    ["id"] = 2, ["class"] = "Element", ["name"] = "Tower",
                    ["parameters"] = new JObject
                    {
                        ["ExternalDataId"] = Guid.NewGuid().ToString(), ["ExternalDataServerId"] = BIM360ExternalDataTypeServer.Id.ToString(),
                        ["ExternalDataLoaded"] = 0, ["ExternalDataProperty:Name"] = "tower.nwd", ["ExternalDataProperty:PathType"] = "Cloud",
                        ["ExternalDataProperty:ServerId"] = "Project Files", ["ExternalDataProperty:DataSource"] = "urn:tower?view=3D",
                    },
                },
                new JObject
                {
                    ["id"] = 3, ["class"] = "DirectShape", ["category"] = "OST_Coordination_Model", ["name"] = "site.nwd",
                    ["parameters"] = new JObject { ["BoxMin"] = "0;0;0", ["BoxMax"] = "40;20;10" },
                },
            },
        };

        /// <summary>
        /// Makes a unique folder on every call ("cm056-" plus a dash-free GUID) and writes site.nwd
        /// into it, beside the tower.rvt path that Model uses, so adding a local link has a real
        /// file to pick and that file can later be expressed relative to the model.
        /// </summary>
        private static string Folder()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cm056-" + Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(folder, "site.nwd"), "site");
            return folder;
        }

        /// <summary>
        /// Fetches the external data manager service's server registered under this fixed GUID and
        /// casts it to the Manage Links interface; it is looked up again on each use, and the
        /// UI-only test expects null here.
        /// </summary>
        private static IManageLinkServerBase Provider() =>
            (IManageLinkServerBase)ExternalServiceRegistry.GetService(BuiltInExternalServices.ExternalDataManagerService).GetServer(new Guid("AA717425-BB1F-429A-B5D4-9414DA81CB8C"));

        [Fact]
        public void TheStartBindsTheAddCommandsAndRegistersItsServers()
        {
            // The host logs to this writer, and the log is read after the session is disposed to
            // see which commands were bound at start.
            var output = new StringWriter();
            using (TestHost.Start(output, Manifests))
            {
                Assert.NotNull(Provider());
                var ui = (SingleServerService)ExternalServiceRegistry.GetService(BuiltInExternalServices.ExternalUIService);
                // The UI service holds a single active server, and after start it is expected to
                // carry this fixed id.
                Assert.Equal(new Guid("0D9DB45A-8683-4EBC-93B3-7556F29B8BF3"), ui.GetActiveServerId());
                // Exactly one snapping server is registered once both manifests are loaded.
                Assert.Single(ExternalServiceRegistry.GetService(BuiltInExternalServices.SnappingService).GetRegisteredServerIds());
                // The embedded manager is a WPF control in the host's window: under Mono the call ends where it is made.
                var server = (IExternalUIServer)ui.GetServer(ui.GetActiveServerId());
                // With a non-zero window handle the call gets as far as creating the WPF control,
                // so the FileNotFoundException names a Presentation assembly instead of failing
                // any earlier.
                Assert.Contains("Presentation", Assert.Throws<FileNotFoundException>(() => server.ShowExternalDataManagementWindow(null, BIM360ExternalDataTypeServer.Id, new IntPtr(1))).Message);
            }
            var text = output.ToString();
            Assert.Contains("binds command ID_COORDINATIONMODEL_ADD_LOCAL", text);
            Assert.Contains("binds command ID_COORDINATIONMODEL_ADD_AUTODESKDOCS", text);
            // Carriage returns are stripped so the trailing newline matches on any platform; it
            // restricts the check to a line ending in exactly this name, which the old dialog's
            // command must not have without its debug mode.
            Assert.DoesNotContain("binds command ID_COORDINATION_MODEL\n", text.Replace("\r", ""));
        }

        [Fact]
        public void WithoutTheDataSideNoCommandIsBound()
        {
            var output = new StringWriter();
            // Only the UI manifest is loaded, so the data-side server is absent.
            using (TestHost.Start(output, "Autodesk.CoordinationModelUI"))
            {
                Assert.Null(Provider());
            }
            // The prefix covers both add commands at once.
            Assert.DoesNotContain("binds command ID_COORDINATIONMODEL", output.ToString());
        }

        [Fact]
        public void TheOldDialogIsBoundOnlyUnderItsDebugModeAndRunsUpToItsWindow()
        {
            var output = new StringWriter();
            // Debug modes are process-wide, so the mode is added before the host starts, which
            // lets the binding appear in the start log, and it is removed in finally whatever
            // happens.
            RevitApplication.DebugModes.Add("EnableOldCoordinationModel");
            try
            {
                using (var session = TestHost.Start(output, Manifests))
                {
                    session.Open(Model(Folder()));
                    // The window's rows are WPF objects: under Mono the command ends there, its failure kept to itself.
                    Assert.Equal("executed", session.Run("ID_COORDINATION_MODEL"));
                }
            }
            finally
            {
                RevitApplication.DebugModes.Remove("EnableOldCoordinationModel");
            }
            // The binding line is checked after disposal, when the whole log is written.
            Assert.Contains("binds command ID_COORDINATION_MODEL\n", output.ToString().Replace("\r", ""));
        }

        [Fact]
        public void AddLocalLinksThePickedFileAndPlacesAnInstance()
        {
            var folder = Folder();
            using (var session = TestHost.Start(new StringWriter(), Manifests))
            {
                var document = session.Open(Model(folder)).Document;
                // PICK_FILE sets the path that the next file dialog returns, and the add command
                // then links that file.
                session.Run("PICK_FILE:" + Path.Combine(folder, "site.nwd"));
                Assert.Equal("executed", session.Run("ID_COORDINATIONMODEL_ADD_LOCAL"));
                // The fixture's tower link is Cloud, so excluding Cloud leaves only the new local
                // link; Single fails if the add made none or more than one.
                var link = ExternalDataTypeManager.GetExternalDataTypes(document, BIM360ExternalDataTypeServer.Id).Single(p => p.Value.GetProperty("PathType") != "Cloud");
                Assert.Equal("Absolute", link.Value.GetProperty("PathType"));
                Assert.Equal(Path.Combine(folder, "site.nwd"), link.Value.DataSource);
                Assert.True(ExternalDataTypeManager.IsLinkLoaded(document, link.Key));
                // Adding also places one instance of the new link.
                Assert.Single(ExternalDataTypeManager.GetInstancesOfExternalDataType(document, link.Value));

                // A file the dialog's filter refuses, or no file at all, links nothing.
                var count = document.AllElements.Count();
                // A .rvt file is refused by the dialog's filter.
                session.Run("PICK_FILE:" + Path.Combine(folder, "site.rvt"));
                session.Run("ID_COORDINATIONMODEL_ADD_LOCAL");
                // The earlier pick has been used up, so this run has no file at all.
                session.Run("ID_COORDINATIONMODEL_ADD_LOCAL");
                // Neither run adds any element.
                Assert.Equal(count, document.AllElements.Count());
            }
        }

        [Fact]
        public void AddCloudRunsUpToTheModelBrowserUnlessCloudIsTurnedOff()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifests))
            {
                session.Open(Model(Folder()));
                // The model browser is a WPF window: under Mono the command ends where it is made.
                Assert.Contains("PresentationFramework", session.Run("ID_COORDINATIONMODEL_ADD_AUTODESKDOCS"));
            }
            // With this ini key set before a second host start, the same command reports itself
            // disabled instead of reaching the WPF window.
            RevitApplication.IniIntegers[("Misc", "DoDEnvironment_DisableCloud")] = 1;
            try
            {
                using (var session = TestHost.Start(new StringWriter(), Manifests))
                {
                    session.Open(Model(Folder()));
                    Assert.Equal("disabled", session.Run("ID_COORDINATIONMODEL_ADD_AUTODESKDOCS"));
                    // The manager's command with this fixed id is also disabled for an empty
                    // selection of rows.
                    Assert.False(Provider().IsCommandEnabled(session.ActiveUIDocument.Document, new ExternalDataManagerCommandId(new Guid("b67c0516-f160-4ae6-9bef-eab087d055df")), new ExternalDataManagerDataItemId[0]));
                }
            }
            finally
            {
                // The ini key is removed in finally so other tests see cloud enabled.
                RevitApplication.IniIntegers.Remove(("Misc", "DoDEnvironment_DisableCloud"));
            }
        }

        [Fact]
        public void TheManageLinksTabListsUnloadsReloadsPlacesAndRemovesLinks()
        {
            var folder = Folder();
            var output = new StringWriter();
            using (var session = TestHost.Start(output, Manifests))
            {
                var document = session.Open(Model(folder)).Document;
                session.Run("PICK_FILE:" + Path.Combine(folder, "site.nwd"));
                session.Run("ID_COORDINATIONMODEL_ADD_LOCAL");
                // Rows are keyed by name, and ToDictionary throws on a duplicate name, so this
                // also shows one row per link.
                var rows = Provider().GetData(document).ToDictionary(item => item.Name);
                // The fixture's cloud link is unloaded and no user is signed in, so it reads
                // Missing, and its path joins the cloud label with its ServerId.
                Assert.Equal(LinkedFileStatus.Missing, rows["tower.nwd"].Status);
                Assert.Equal("Autodesk Docs://Project Files", rows["tower.nwd"].Path);
                Assert.Equal(LinkedFileStatus.LoadedSuccessfully, rows["site.nwd"].Status);
                // Count is the number of placed instances, one after the add.
                Assert.Equal(1, rows["site.nwd"].Count);

                session.Run("MANAGE_LINKS:Unload:site.nwd");
                Assert.Equal(LinkedFileStatus.Unloaded, Provider().GetData(document).Single(i => i.Name == "site.nwd").Status);
                // Unload needs a loaded link among the rows; placing needs the one row loaded.
                session.Run("MANAGE_LINKS:Unload:site.nwd");
                // The placing command, given by its fixed id, is refused for the unloaded row.
                session.Run("MANAGE_LINKS:6ABEFFCA-8AF9-4852-B6AF-33FCE3C3BDDA:site.nwd");
                // The refusals are only logged, one row each.
                Assert.Contains("Unload is disabled for 1 rows", output.ToString());
                Assert.Contains("6ABEFFCA-8AF9-4852-B6AF-33FCE3C3BDDA is disabled for 1 rows", output.ToString());

                session.Run("MANAGE_LINKS:Reload:site.nwd");
                session.Run("MANAGE_LINKS:6ABEFFCA-8AF9-4852-B6AF-33FCE3C3BDDA:site.nwd");
                var site = Provider().GetData(document).Single(i => i.Name == "site.nwd");
                Assert.Equal(LinkedFileStatus.LoadedSuccessfully, site.Status);
                // Reloading and placing again brings the placed instances to two.
                Assert.Equal(2, site.Count);
                // Placing and showing take one row at a time.
                Assert.False(Provider().IsCommandEnabled(document, ExternalDataManagerCommands.BuiltInExternalDataManagerCommands.Show,
                    Provider().GetData(document).Select(i => i.GetId()).ToList()));

                session.Run("MANAGE_LINKS:Remove:site.nwd");
                Assert.Equal(new[] { "tower.nwd" }, Provider().GetData(document).Select(i => i.Name));
                // Removing takes the link and both of its instances away, leaving three elements,
                // as many as the fixture holds.
                Assert.Equal(3, document.AllElements.Count());
            }
        }

        [Fact]
        public void APathTypeChangesOnlyWhereTheOtherFormExists()
        {
            var folder = Folder();
            using (var session = TestHost.Start(new StringWriter(), Manifests))
            {
                var document = session.Open(Model(folder)).Document;
                session.Run("PICK_FILE:" + Path.Combine(folder, "site.nwd"));
                session.Run("ID_COORDINATIONMODEL_ADD_LOCAL");
                // A local link added from a file beside the model starts with an absolute path.
                var row = Provider().GetData(document).Single(i => i.Name == "site.nwd");
                // Beside the saved model, the absolute path can be made relative.
                Assert.Equal("AbsolutePathType", row.PathType);
                // Made relative, ServerId becomes the bare file name because site.nwd lies in the
                // same folder as tower.rvt.
                Provider().OnPathTypeChanged(document, row.GetId(), "RelativePathType");
                // A row's id carries the element id of the link type.
                var link = ExternalDataTypeManager.GetExternalDataType(document, new ElementId(row.GetId().Id));
                Assert.Equal("Relative", link.GetProperty("PathType"));
                Assert.Equal("site.nwd", link.GetProperty("ServerId"));
                // Switching back restores the full path built from the folder.
                Provider().OnPathTypeChanged(document, row.GetId(), "AbsolutePathType");
                Assert.Equal(Path.Combine(folder, "site.nwd"), ExternalDataTypeManager.GetExternalDataType(document, new ElementId(row.GetId().Id)).GetProperty("ServerId"));
                // A cloud link's path type is not the user's to change.
                Assert.Equal("Cloud", Provider().GetData(document).Single(i => i.Name == "tower.nwd").PathType);
            }
        }

        [Fact]
        public void CloudLinksMissingWhileSignedOutAreReloadedOnceTheUserSignsIn()
        {
            var output = new StringWriter();
            // Sign-in state is process-wide, so the finally block signs out again even if an
            // assertion fails.
            try
            {
                using (var session = TestHost.Start(output, Manifests))
                {
                    var document = session.Open(Model(Folder())).Document;
                    // Single works because the fixture's only link is the cloud one, missing while
                    // signed out.
                    Assert.Equal(LinkedFileStatus.Missing, Provider().GetData(document).Single().Status);
                    AdWebServicesBase.GetInstance().SignIn(true);
                    // The reload after signing in is expected to happen on idle, so the checks
                    // come after Idle.
                    session.Idle();
                    // Its graphics are redrawn, and signed in it is no longer missing.
                    Assert.Contains("redraw: 2", output.ToString());
                    // Once signed in, the link reads Unloaded, not loaded.
                    Assert.Equal(LinkedFileStatus.Unloaded, Provider().GetData(document).Single().Status);
                    // The server's list of missing cloud links is emptied as well.
                    Assert.Empty(BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().GetMissingCloudLinks());

                    // Reloading a cloud link signed out tells the user to sign in.
                    AdWebServicesBase.GetInstance().SignIn(false);
                    // The task dialog's text goes to Console, so Console is swapped for a writer
                    // and restored in finally even if Run throws.
                    var console = Console.Out;
                    var shown = new StringWriter();
                    Console.SetOut(shown);
                    try
                    {
                        session.Run("MANAGE_LINKS:Reload:tower.nwd");
                    }
                    finally
                    {
                        Console.SetOut(console);
                    }
                    // The refused reload shows a task dialog asking the user to sign in.
                    Assert.Contains("[TaskDialog] Not signed in", shown.ToString());
                }
            }
            finally
            {
                AdWebServicesBase.GetInstance().SignIn(false);
            }
        }

        [Fact]
        public void SnapsAreOfferedNearAModelShapeAndTheSelectionIsCached()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, Manifests))
            {
                session.Open(Model(Folder()));
                // The point at x 41 is one unit past the shape's 40 edge and still gets two snaps,
                // and the log lists the shape's points, starting at its (40, 0, 0) corner.
                Assert.Equal("2 snaps", session.Run("SNAP:41,5"));
                Assert.Contains("host: snap points of 3: (40.000000000, 0.000000000, 0.000000000)", output.ToString());
                // Beyond the 50 units around the shape there is nothing to snap to.
                Assert.Equal("0 snaps", session.Run("SNAP:91,5"));

                // Selecting the shape's element fills the server's cached selection with that id.
                session.Run("SELECT:3");
                Assert.Equal(new[] { new ElementId(3) }, BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().GetCachedSelectedRevitElementIds());
                // An empty selection clears the cache.
                session.Run("SELECT:");
                Assert.Empty(BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer().GetCachedSelectedRevitElementIds());
            }
        }
    }
}
