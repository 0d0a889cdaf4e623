/*
 * Exercises the add-in manager through its view model and the ini keys it writes. It covers the
 * application's failed start, its command's availability, listing loaded add-ins with their load
 * times, disabling one so the next start skips it, and a two-add-in manifest shown as one group.
 * The ini values sit in Application.IniStrings, which every session in the process shares, so
 * tests that write them clear the three keys in finally. A session started after Save is what
 * shows the setting holds.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AddInManagerDB.ViewModel;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The add-in manager (parts 086 and 027). Mono has no WPF: the application's start names the manager window's type,
    /// so Mono can't compile it and the host reports it failed; its handlers and the window's content (the view model the
    /// window shows and saves) are followed through the code.
    /// </summary>
    public class AddInManagerTests
    {
        /// <summary>
        /// Passed to TestHost.Start as the add-in to load; the start-up failure message names the
        /// application class in this namespace.
        /// </summary>
        private const string Manifest = "Autodesk.Revit.Addin.AddInManager";
        /// <summary>
        /// The add-in id that ResetTitleBlockPositions stores in the disabled list. The manifest
        /// test reuses it for its first entry.
        /// </summary>
        private const string TitleBlocks = "7b1a3c2e-0340-4d3a-9f1e-34a0c0de0034";

        private static void ClearIni()
        {
            // Keys are stored as (section, key) tuples; removing all three returns the next test
            // to an unset ini.
            Application.IniStrings.Remove((LoadedAddIns.IniSection, LoadedAddIns.DisabledAddInsKey));
            Application.IniStrings.Remove((LoadedAddIns.IniSection, LoadedAddIns.DoNotLoadAddInsKey));
            Application.IniStrings.Remove((LoadedAddIns.IniSection, LoadedAddIns.DoNotLoadMacrosKey));
        }

        [Fact]
        public void StartRunsUpToTheManagerWindowAndTheCommandNeedsTheHostsUserInterface()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, Manifest))
            {
                Assert.Contains("Autodesk.Revit.Addin.AddInManager.Application failed to start", output.ToString());
                Assert.Contains("PresentationFramework", output.ToString());
                // The command's availability, as the start binds it: only the host's user interface may open the manager.
                var application = new Autodesk.Revit.Addin.AddInManager.Application();
                // The handler is non-public and bound at start, so it is invoked directly with
                // each kind of application as the sender.
                var canExecute = typeof(Autodesk.Revit.Addin.AddInManager.Application).GetMethod("canExecuteAddInsManagerCmd", BindingFlags.NonPublic | BindingFlags.Instance);
                var args = new CanExecuteEventArgs(RevitCommandId.LookupCommandId("ID_ADD_IN_MANAGER"), null);
                // Worked case: the UI application as sender sets CanExecute true. The plain
                // Application, reusing the same args, sets it back to false.
                canExecute.Invoke(application, new object[] { session.UIApplication, args });
                Assert.True(args.CanExecute);
                canExecute.Invoke(application, new object[] { session.Application, args });
                Assert.False(args.CanExecute);
            }
        }

        [Fact]
        public void ManagerListsTheLoadedAddInsAndADisabledOneDoesNotLoadNextTime()
        {
            try
            {
                using (var session = TestHost.Start(new StringWriter(), "ResetTitleBlockPositions", "AlignMultipleAnnotations"))
                {
                    // With advanceMode false, Save writes the disabled list but not
                    // DoNotLoadMacros, even though DisableMacros is set below.
                    var manager = new AddInManagerViewModel(advanceMode: false);
                    // Order is not what is tested here, so the names are sorted before comparing.
                    Assert.Equal(new[] { "AlignMultipleAnnotations", "ResetTitleBlockPositions" }, manager.AddinsDataManager.Select(item => item.AddInName).OrderBy(name => name));
                    Assert.All(manager.AddinsDataManager, item => Assert.True(item.LoadTime >= 0));
                    Assert.Equal("Add-ins [2]", manager.AddInItemsHeader);
                    manager.AddinsDataManager.Single(item => item.AddInName == "ResetTitleBlockPositions").IsEnabled = false;
                    manager.DisableMacros = true;
                    manager.Save();
                }
                // Only the one add-in turned off is stored, as its id.
                Assert.Equal(TitleBlocks, Application.ReadRevitIniString(LoadedAddIns.IniSection, LoadedAddIns.DisabledAddInsKey));
                // Outside advance mode the loading options are left as they were.
                Assert.Equal(string.Empty, Application.ReadRevitIniString(LoadedAddIns.IniSection, LoadedAddIns.DoNotLoadMacrosKey));
                var output = new StringWriter();
                using (var session = TestHost.Start(output, "ResetTitleBlockPositions", "AlignMultipleAnnotations"))
                {
                    Assert.Contains("add-in ResetTitleBlockPositions: not loaded (disabled in the ini file)", output.ToString());
                    Assert.Contains("AlignMultipleText started", output.ToString());
                    // A disabled add-in is not loaded, so even the advance-mode list leaves it
                    // out.
                    Assert.False(new AddInManagerViewModel(advanceMode: true).AddinsDataManager.Any(item => item.AddInName == "ResetTitleBlockPositions"));
                }
            }
            finally
            {
                ClearIni();
            }
        }

        [Fact]
        public void AManifestOfSeveralAddInsIsAGroupEnabledAsItsChildrenAre()
        {
            // One manifest, Pair.addin, with an application and a command from the same assembly.
            // The manager shows it as a single group named after the file and the first entry's
            // vendor.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "addins-" + Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(folder, "Pair.addin"), "<AddIns>"
                + $"<AddIn Type=\"Application\"><Name>Reset</Name><Assembly>{Path.Combine(HostSession.AddInsFolder, "ResetTitleBlockPositions.dll")}</Assembly>"
                + $"<FullClassName>ResetTitleBlockPositions.ResetTitleBlockPositions</FullClassName><AddInId>{TitleBlocks}</AddInId><VendorId>TEST</VendorId></AddIn>"
                + $"<AddIn Type=\"Command\"><Name>Later</Name><Assembly>{Path.Combine(HostSession.AddInsFolder, "ResetTitleBlockPositions.dll")}</Assembly>"
                + "<FullClassName>ResetTitleBlockPositions.Later</FullClassName><AddInId>0a0b0c0d-0000-4000-8000-000000000001</AddInId></AddIn></AddIns>");
            try
            {
                // A session built directly with only this folder loaded, so the manager lists just
                // the one group.
                using (var session = new HostSession(new StringWriter()))
                {
                    session.LoadAddIns(folder);
                    var manager = new AddInManagerViewModel(advanceMode: true);
                    var group = Assert.Single(manager.AddinsDataManager);
                    Assert.Equal("Pair", group.AddInName);
                    Assert.Equal("TEST", group.VendorName);
                    // The command has not loaded yet: its time is unknown and the group counts only the application's.
                    Assert.Equal(AddInManagerDB.Constants.UnestimatedAddInLoadTime, group.Children[1].LoadTime);
                    Assert.Equal(group.Children[0].LoadTime, group.LoadTime);
                    // The header counts the two add-ins inside the group, not the one group row.
                    Assert.Equal("Add-ins [2]", manager.AddInItemsHeader);

                    manager.ExpandAllItemsState = true;
                    Assert.True(group.IsExpanded);
                    group.Children[1].IsEnabled = false;
                    // With one child off and one on, the group's state is null, meaning mixed.
                    // Setting the group to false turns both children off.
                    Assert.Null(group.IsEnabled);
                    group.IsEnabled = false;
                    Assert.False(group.Children[0].IsEnabled);
                    // Saved in advance mode, DisableAddIns is what makes AlignMultipleAnnotations,
                    // which is never in the disabled list, skip the next start.
                    manager.DisableAddIns = true;
                    manager.Save();
                }
                // The disabled list joins the children's ids with semicolons, in the children's
                // order.
                Assert.Equal(TitleBlocks + ";0a0b0c0d-0000-4000-8000-000000000001", Application.ReadRevitIniString(LoadedAddIns.IniSection, LoadedAddIns.DisabledAddInsKey));
                var output = new StringWriter();
                using (var session = TestHost.Start(output, "AlignMultipleAnnotations"))
                {
                    // "Do not load any add-ins" holds at the next start.
                    Assert.Contains("add-in AlignMultipleAnnotations: not loaded (disabled in the ini file)", output.ToString());
                }
            }
            finally
            {
                ClearIni();
                // Deleted recursively after ClearIni, since the manifest is still inside.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ErrorTitleAndLoadTimeSymbolsComeFromThePartsStrings()
        {
            Assert.Equal("Error", AddInManagerDB.Properties.Resources.ErrorWindowTitle);
            Assert.Equal("unknown", AddInManagerDB.Properties.Resources.UnknownTimeSymbol);
            Assert.Equal("Failed to save the ini file. {0}", AddInManagerDB.Properties.Resources.FailedToSaveRevitIniFileErrorMessage);
        }
    }
}
