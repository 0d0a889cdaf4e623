/*
 * Exercises the macro manager's view models and host command against a live test host session.
 * Start builds a session with an open model and a temporary macro folder holding one loaded module
 * with two macros. Each test then drives a view model or the host command and checks what the host
 * writes, either to the session output or to the console. Console briefly redirects standard
 * output so that dialog and help lines printed as [TaskDialog] or [help] can be asserted.
 * FakeTools saves tool paths into the add-in's settings, so every test that calls it resets
 * Settings.Default in a finally block to keep later tests unaffected.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.Addin.MacroManagerUI.Properties;
using Autodesk.Revit.Addin.MacroManagerUI.ViewModel;
using Autodesk.Revit.Addin.MacroManagerUI.ViewModel.Enums;
using Autodesk.Revit.DB.Macros;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Macro Manager (parts 039 and 032), which the host's Macro Manager button opens on the application's macro modules.
    /// Mono has no WPF: the jobs run up to the dialogs, and what the dialogs' buttons do is followed through the view model.
    /// </summary>
    public class MacroManagerUITests
    {
        /// <summary>A session with a macro folder of its own holding a built module "Tools" whose macro "Hello" counts its runs.</summary>
        private static (HostSession session, MacroManager manager, int[] runs) Start(StringWriter output)
        {
            var session = TestHost.Start(output);
            session.Open(TestHost.Model());
            var manager = MacroManager.GetMacroManager(session.Application);
            // A fresh GUID-named folder under the temp path keeps each session's modules apart
            // from other tests and runs.
            manager.Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "macros-" + Guid.NewGuid().ToString("N"))).FullName;
            var tools = manager.AddModule(new ModuleSettings("Tools", MacroLanguageType.CS));
            // Creating the folder and project file and marking the module Loaded give it the state
            // that the listing test reports as built True. Bare, added later without a project
            // file, is the contrasting case that editing refuses.
            Directory.CreateDirectory(tools.Folder);
            File.WriteAllText(Path.Combine(tools.Folder, "Tools.csproj"), "<Project />");
            tools.ModuleStatus = ModuleStatus.Loaded;
            // A one-element array lets the lambda increment a counter that the caller still sees
            // after the tuple is returned, since the tuple holds the array reference rather than a
            // copied int.
            var runs = new int[1];
            tools.AddMacro("Hello", () => runs[0]++);
            // Broken always throws, giving the run test a failing macro whose error has to be
            // turned into a dialog instead of escaping Execute.
            tools.AddMacro("Broken", () => throw new InvalidOperationException("no model"));
            return (session, manager, runs);
        }

        /// <summary>Points the settings at a .NET SDK (with an 8.x SDK) and an editor made in a temporary folder; restored by the caller.</summary>
        private static void FakeTools(string sdkVersion)
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tools-" + Guid.NewGuid().ToString("N"))).FullName;
            // The folder mimics an SDK install, with an sdk/<version> subfolder next to a dotnet
            // file. The version passed in decides the status check, as the tool-path test shows
            // with 7.0.100 against 8.0.100.
            Directory.CreateDirectory(Path.Combine(folder, "sdk", sdkVersion));
            File.WriteAllText(Path.Combine(folder, "dotnet"), "#!/bin/sh");
            File.WriteAllText(Path.Combine(folder, "code.cmd"), "@echo off");
            var paths = new MacroConfigPathViewModel { DotNetPath = Path.Combine(folder, "dotnet"), VSCodePath = Path.Combine(folder, "code.cmd") };
            // Save writes both paths into the add-in's settings, which outlive this view model;
            // callers undo it with Settings.Default.Reset.
            paths.Save();
        }

        /// <summary>
        /// Runs action with standard output sent to a buffer and returns what was printed. The
        /// finally restores the previous writer even when the action throws, so a failing call
        /// cannot leave later tests writing into this buffer.
        /// </summary>
        private static string Console(Action action)
        {
            var saved = System.Console.Out;
            var shown = new StringWriter();
            System.Console.SetOut(shown);
            try
            {
                action();
            }
            finally
            {
                System.Console.SetOut(saved);
            }
            return shown.ToString();
        }

        /// <summary>
        /// With no tool paths saved, the host computes MacrosRequiredComponentMissing and lists the
        /// modules before building the dialog. Building the dialog fails without WPF, so the
        /// command's result names PresentationFramework.
        /// </summary>
        [Fact]
        public void MacroManagerButtonListsTheModulesAndTheirMacrosUpToTheDialog()
        {
            var output = new StringWriter();
            var (session, _, _) = Start(output);
            using (session)
            {
                Assert.Contains("PresentationFramework", session.Run("MACRO_MANAGER"));
            }
            // The output writer outlives the session, so the lines it collected can be checked
            // after disposal.
            Assert.Contains("host: macro manager: MacrosRequiredComponentMissing", output.ToString());
            Assert.Contains("module Tools: built True, macros: Hello, Broken", output.ToString());
        }

        [Fact]
        public void RunningAMacroRunsItAndAFailingOneIsReported()
        {
            var (session, _, runs) = Start(new StringWriter());
            using (session)
            {
                // The view model is made straight from the UI application, without the dialog, and
                // modules are found by their Text.
                var tools = new MacroManagerViewModel(session.UIApplication).MacroModuleViewModels.Single(m => m.Text == "Tools");
                var macros = tools.Children.Cast<MacroTreeItemViewModel>().ToList();
                // Children follow the order the macros were added, so index 0 is Hello and index 1
                // is Broken.
                macros[0].Execute();
                Assert.Equal(1, runs[0]);
                // The failing macro's exception does not leave Execute; it appears as a Run Macro
                // TaskDialog line on the console instead.
                var shown = Console(() => macros[1].Execute());
                Assert.Contains("[TaskDialog] Run Macro: The macro \"Broken\" failed.", shown);
            }
        }

        [Fact]
        public void DeletingTheSelectedModuleRemovesItsFolderAndSelectsTheNext()
        {
            var (session, manager, _) = Start(new StringWriter());
            using (session)
            {
                // A second module gives the selection somewhere to move once Tools is gone.
                var other = manager.AddModule(new ModuleSettings("Other", MacroLanguageType.CS));
                var viewModel = new MacroManagerViewModel(session.UIApplication);
                var tools = viewModel.MacroModuleViewModels.Single(m => m.Text == "Tools");
                viewModel.SelectedMacroItem = tools;
                // The confirmation dialog is printed to the console, and the deletion still goes
                // ahead, as the next asserts show.
                Assert.Contains("[TaskDialog] Delete Module", Console(() => viewModel.DeleteMacroModuleCommand.Execute(null)));
                Assert.DoesNotContain(manager, m => m.Name == "Tools");
                Assert.False(Directory.Exists(Path.Combine(manager.Folder, "Tools")));
                // After deletion the selection moves to the next remaining module, here Other.
                Assert.Equal("Other", viewModel.SelectedMacroItem.Text);
                // A macro, not a module, selected: nothing is deleted.
                viewModel.SelectedMacroItem = null;
                viewModel.DeleteMacroModuleCommand.Execute(null);
                // Other is still present, so with nothing selected the command deletes nothing.
                Assert.Contains(other, manager);
            }
        }

        [Fact]
        public void ANewModuleNeedsAFreeValidNameAndTheComponents()
        {
            var output = new StringWriter();
            var (session, manager, _) = Start(output);
            using (session)
            {
                // Each assignment to ModuleName re-evaluates InputStatus. Here "tools" clashes
                // with "Tools", so the name check ignores case.
                var create = new CreateNewModuleViewModel(session.Application, IntPtr.Zero) { ModuleName = "tools" };
                Assert.Equal("DuplicatedName", create.InputStatus.ToString());
                // A name starting with a digit is not a valid identifier.
                create.ModuleName = "9Lives";
                Assert.Equal("InvalidIdentifier", create.InputStatus.ToString());
                // A folder with the name but no module behind it still blocks the name.
                Directory.CreateDirectory(Path.Combine(manager.Folder, "Leftover"));
                create.ModuleName = "Leftover";
                Assert.Equal("DuplicatedFolder", create.InputStatus.ToString());
                create.ModuleName = "Fresh";
                // Fresh passes all three checks.
                Assert.True(create.IsInputValid);

                // The command names its dialogs (WPF windows), so Mono can't compile it: it stops before any module is added.
                var viewModel = new MacroManagerViewModel(session.UIApplication);
                Assert.Contains("PresentationFramework", Assert.ThrowsAny<Exception>(() => viewModel.CreateMacroModuleCommand.Execute(null)).Message);
                // The manager still holds only Tools after the failed command.
                Assert.Single(manager);
            }
        }

        [Fact]
        public void ToolPathsDecideTheMacrosStatusAndEditingAModuleWithoutProjectIsRefused()
        {
            var output = new StringWriter();
            var (session, manager, _) = Start(output);
            try
            {
                using (session)
                {
                    // With only a 7.x SDK under the saved dotnet path, the required components
                    // count as missing.
                    FakeTools("7.0.100");
                    Assert.Equal(MacrosStatus.MacrosRequiredComponentMissing, new MacroManagerViewModel(session.UIApplication).MacrosStatus);
                    // Saving again with 8.0.100 overwrites the paths, and a fresh view model then
                    // reports macros enabled.
                    FakeTools("8.0.100");
                    var viewModel = new MacroManagerViewModel(session.UIApplication);
                    Assert.Equal(MacrosStatus.MacrosEnabled, viewModel.MacrosStatus);

                    // Bare gets no folder or project file, unlike Tools in Start.
                    manager.AddModule(new ModuleSettings("Bare", MacroLanguageType.CS));
                    // The item comes from a view model built after Bare was added, and it is then
                    // selected on the earlier one.
                    viewModel.SelectedMacroItem = new MacroManagerViewModel(session.UIApplication).MacroModuleViewModels.Single(m => m.Text == "Bare");
                    // The dialog text goes to the console, while the underlying reason is written
                    // to the session output.
                    Assert.Contains("[TaskDialog] Edit Module: Failed to edit the module.", Console(() => viewModel.EditMacroCommand.Execute(null)));
                    Assert.Contains("The module project file could not be found.", output.ToString());

                    // Disabling the manager takes precedence: the status becomes MacrosDisabled
                    // even though 8.x tools are saved.
                    manager.IsEnabled = false;
                    Assert.Equal(MacrosStatus.MacrosDisabled, new MacroManagerViewModel(session.UIApplication).MacrosStatus);
                }
            }
            finally
            {
                // Reset clears the paths FakeTools saved, so the next test starts without them.
                Settings.Default.Reset();
            }
        }

        [Fact]
        public void SavedToolPathsAreReportedToAnalyticsOnceTheHostOpensTheManager()
        {
            var output = new StringWriter();
            var (session, _, _) = Start(output);
            try
            {
                using (session)
                {
                    // The manager is opened first and the paths are saved afterwards. The
                    // analytics lines are read from the session output once the session is
                    // disposed.
                    session.Run("MACRO_MANAGER");
                    FakeTools("8.0.100");
                }
                Assert.Contains("AdpData: addin=5a0c3f9e-0390-4b7e-9a39-0390c0de0039;", output.ToString());
                Assert.Contains("Rvt.MacroManager.ConfigPath", output.ToString());
            }
            finally
            {
                Settings.Default.Reset();
            }
        }

        [Fact]
        public void ErrorDialogsHelpLinksOpenTheirTopics()
        {
            // Each help command prints the context id of its topic, so no session is needed.
            Assert.Contains("[help] ContextId: HID_MACRO_OPERATION_ERROR", Console(() => new MacroOperationErrorViewModel().MacroOperationErrorHyperLinkHelpCommand.Execute(null)));
            Assert.Contains("[help] ContextId: HID_INSTALLED_MACRO_TEMPLATE_ERROR", Console(() => new MacroTemplateErrorViewModel().TemplateErrorHyperLinkCommand.Execute(null)));
        }
    }
}
