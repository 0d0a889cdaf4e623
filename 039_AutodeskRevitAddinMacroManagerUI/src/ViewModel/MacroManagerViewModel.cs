/*
 * Backs a macro manager window inside Revit. MacroManagerViewModel holds the macro availability
 * status, the tree of module items and the current selection, and exposes lazily built commands
 * that open dialogs, create, edit and delete modules, and run macros. The tree items store only
 * names and look up their module or macro through MacroManagerUtility each time they are read, so
 * they follow the manager's current state rather than a snapshot. Selection changes and status
 * refreshes re-announce the dependent enablement flags through ViewModelBase. The create and edit
 * commands re-check the status first and divert to the missing-components dialog when components
 * are missing.
 */
using Autodesk.Revit.Addin.MacroManagerUI.Analytic;
using Autodesk.Revit.Addin.MacroManagerUI.Dialog;
using Autodesk.Revit.Addin.MacroManagerUI.Exceptions;
using Autodesk.Revit.Addin.MacroManagerUI.Properties;
using Autodesk.Revit.Addin.MacroManagerUI.Utilities;
using Autodesk.Revit.Addin.MacroManagerUI.ViewModel.Enums;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Macros;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Macros;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

using MacroBinding = Autodesk.Revit.DB.Macros.Macro;
using Application = Autodesk.Revit.ApplicationServices.Application;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;

namespace Autodesk.Revit.Addin.MacroManagerUI.ViewModel
{
    /// <summary>
    /// Owns the database and UI macro managers taken from the UI application and routes every user
    /// action through one of its command properties.
    /// </summary>
    public class MacroManagerViewModel : ViewModelBase
    {
        #region Fields
 
        private UIApplication _uiApp = null;
        private Application _application;
        /// <summary>
        /// Answers status and edit-permission queries; the UI manager in the next field is the one
        /// that adds and removes modules.
        /// </summary>
        private MacroManager _dbMacroManager;
        private UIMacroManager _uiMacroManager;
        /// <summary>
        /// Native handle of the Revit main window, passed to SetParent on each modal dialog opened
        /// by the commands below.
        /// </summary>
        private nint _mainWindowHandle;
        private MacrosStatus _macrosStatus;
        /// <summary>
        /// Holds either a module item or a macro item; the runtime type of the selected object
        /// decides which commands act and which flags are true.
        /// </summary>
        private MacroItemViewModel _selectedMacroItem;
        /// <summary>
        /// Filled lazily on the first read of MacroModuleViewModels.
        /// </summary>
        private ObservableCollection<MacroModuleTreeItemViewModel> _macroModuleViewModels;
        // Kept as objects: their type names a WPF window, and a runtime without WPF could not load this class otherwise.
        private object _runMacroCommand;
        private object _closeCommand;
        /// <summary>
        /// Each command field is created on first access of its property and then reused, so
        /// repeated reads return the same instance.
        /// </summary>
        private CommandHandler<string> _missingComponentsCommand;
        private CommandHandler _exceptionCommand;
        private CommandHandler _howToCreateMacroLinkCommand;
        private CommandHandler _createMacroModuleCommand;
        private CommandHandler _editMacroCommand;
        private CommandHandler _configPathCommand;
        private CommandHandler _deleteMacroModuleCommand;
        #endregion Fields

        #region Constructor
        /// <summary>
        /// The UI application, the application and the window handle are read before the try so
        /// that the catch can still write to the journal. If getting either macro manager or the
        /// status throws, macros are marked disabled instead of construction failing.
        /// </summary>
        public MacroManagerViewModel(UIApplication uiApp)
        {
            _uiApp = uiApp;
            _application = uiApp.Application;
            _mainWindowHandle = uiApp.MainWindowHandle;
            try
            {
                _dbMacroManager = DB.Macros.MacroManager.GetMacroManager(_application);
                _uiMacroManager = UIMacroManager.GetMacroManager(uiApp);
                // Assigning through the property rather than the field also raises IsMacroEnabled.
                MacrosStatus = MacroManagerUtility.GetMacroStatus(_dbMacroManager);
            }
            catch (System.Exception e)
            {
                MacrosStatus = MacrosStatus.MacrosDisabled;
                _application?.WriteJournalComment("Failed to init Macro manange: " + e.Message, true);
            }
        }
        #endregion

        #region  Properties
        /// <summary>
        /// The setter raises IsMacroEnabled on every assignment, even an unchanged one, because
        /// SetProperty notifies only under its own property name and only when the value differs.
        /// </summary>
        public MacrosStatus MacrosStatus
        {
            get => _macrosStatus;
            set
            {
                SetProperty(ref _macrosStatus, value);
                OnPropertyChanged(nameof(IsMacroEnabled));
            }
        }

        /// <summary>
        /// All five derived flags read the selection, so each is re-announced after every
        /// assignment. A new flag that depends on SelectedMacroItem has to be added to this list,
        /// or bound controls will not refresh.
        /// </summary>
        public MacroItemViewModel SelectedMacroItem
        {
            get => _selectedMacroItem;
            set
            {
                SetProperty(ref _selectedMacroItem, value);
                OnPropertyChanged(nameof(IsMacroSelected));
                OnPropertyChanged(nameof(IsMacroModuleSelected));
                OnPropertyChanged(nameof(IsEditEnabled));
                OnPropertyChanged(nameof(IsCreateAndDeleteEnabled));
                OnPropertyChanged(nameof(IsMacroItemSelected));
            }
        }

        /// <summary>
        /// A null selection makes all three flags false; the two type tests tell a macro row from a
        /// module row.
        /// </summary>
        public bool IsMacroItemSelected => SelectedMacroItem != null;
        public bool IsMacroSelected => SelectedMacroItem is MacroTreeItemViewModel;
        public bool IsMacroModuleSelected => SelectedMacroItem is MacroModuleTreeItemViewModel;

        /// <summary>
        /// True for every status except MacrosDisabled, including MacrosRequiredComponentMissing.
        /// </summary>
        public bool IsMacroEnabled
        {
            get => MacrosStatus != MacrosStatus.MacrosDisabled;
        }

        /// <summary>
        /// Edit permission from the database manager gates everything. With no selection editing is
        /// allowed; with a selection it is refused only when the item's module reports
        /// ProjectNotFound. If the module lookup returns null, the comparison null !=
        /// ProjectNotFound is true, so editing stays enabled.
        /// </summary>
        public bool IsEditEnabled
        {
            get
            {
                if (!_dbMacroManager.IsEditEnabled)
                {
                    return false;
                }

                var selectedItem = SelectedMacroItem;
                if (selectedItem == null)
                {
                    return true;
                }
                return selectedItem.MacroModule?.ModuleStatus != ModuleStatus.ProjectNotFound;
            }
        }

        /// <summary>
        /// Same shape as IsEditEnabled, but it blocks on a Disabled module instead of a missing
        /// project. For example, a module with status ProjectNotFound can still be deleted but not
        /// edited, and a Disabled one can be edited but not deleted.
        /// </summary>
        public bool IsCreateAndDeleteEnabled
        {
            get
            {
                if (!_dbMacroManager.IsEditEnabled)
                {
                    return false;
                }

                var selectedItem = SelectedMacroItem;
                if (selectedItem == null)
                {
                    return true;
                }
                return selectedItem.MacroModule?.ModuleStatus != ModuleStatus.Disabled;
            }
        }

        /// <summary>
        /// The tree is built once from GetMacroTree and kept; later changes add or remove items
        /// directly. If building throws, the error is journaled and the collection is returned
        /// empty or partly filled. A later read does not rebuild it, because the field is already
        /// set.
        /// </summary>
        public ObservableCollection<MacroModuleTreeItemViewModel> MacroModuleViewModels
        {
            get 
            {
                try
                {
                    if (_macroModuleViewModels == null)
                    {
                        _macroModuleViewModels = new ObservableCollection<MacroModuleTreeItemViewModel>();
                        MacroManagerUtility.GetMacroTree(_application).ForEach(m => _macroModuleViewModels.Add(m));
                    }
                }
                catch (System.Exception e) 
                {
                    _application.WriteJournalComment("Failed to get macro tree: " + e.Message, true);
                }
                return _macroModuleViewModels;
            }
            // The setter raises a change notification only when a different collection instance is
            // assigned, since ObservableCollection compares by reference.
            set => SetProperty(ref _macroModuleViewModels, value); 
        }
        #endregion Properties

        #region Commands

        /// <summary>
        /// Takes the owning window as the command parameter. The window is closed before the macro
        /// runs, and nothing happens when a module row or no row is selected.
        /// </summary>
        public CommandHandler<Window> RunMacroCommand
        {
            get
            {
                if (_runMacroCommand == null)
                {
                    _runMacroCommand = new CommandHandler<Window>(window =>
                    {
                        if (SelectedMacroItem is MacroTreeItemViewModel selectedMacro)
                        {
                            window?.Close();
                            selectedMacro.Execute();
                        }
                    });
                }
                // The field is only ever assigned the CommandHandler<Window> created above, so
                // this cast holds.
                return (CommandHandler<Window>)_runMacroCommand;
            }
        }

        public CommandHandler<Window> CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new CommandHandler<Window>(window =>
                    {
                        window?.Close();
                    });
                }
                return (CommandHandler<Window>)_closeCommand;
            }
        }

        /// <summary>
        /// The parameter is the command name shown in the dialog title, and null falls back to the
        /// generic what's-missing title. After the modal dialog closes, the status is re-read,
        /// which refreshes IsMacroEnabled through the MacrosStatus setter.
        /// </summary>
        public CommandHandler<string> MissingComponentsCommand
        {
            get
            {
                if (_missingComponentsCommand == null)
                {
                    _missingComponentsCommand = new CommandHandler<string>(commandName =>
                    {
                        EnvironmentIncompleteViewModel viewModel = null;
                        {
                            viewModel = new EnvironmentIncompleteViewModel(_uiApp);
                        }
                        commandName ??= Resources.String_WhatsMissingTitle;
                        var dialog = new EnvironmentIncompleteDialog()
                        {
                            DataContext = viewModel,
                            Title = string.Format(Resources.String_EnvironmentIncompleteTitle, commandName)
                        };
                        dialog.SetParent(_mainWindowHandle);
                        dialog.ShowDialog();
                        MacrosStatus = MacroManagerUtility.GetMacroStatus(_dbMacroManager);
                    });
                }
                return _missingComponentsCommand;
            }
        }

        /// <summary>
        /// Shows the generic operation-failed dialog, which the general catch blocks of the other
        /// commands call after journaling the error.
        /// </summary>
        public CommandHandler ExceptionCommand
        {
            get
            {
                if (_exceptionCommand == null)
                {
                    _exceptionCommand = new CommandHandler(() =>
                    {
                        var viewModel = new MacroOperationErrorViewModel();
                        var dialog = new OperationFailedDialog()
                        {
                            DataContext = viewModel
                        };
                        dialog.SetParent(_mainWindowHandle);
                        dialog.ShowDialog();
                    });
                }
                return _exceptionCommand;
            }
        }

        /// <summary>
        /// Opens Revit's contextual help for a fixed context id.
        /// </summary>
        public CommandHandler HowToCreateMacroLinkCommand
        {
            get
            {
                if (_howToCreateMacroLinkCommand == null)
                {
                    _howToCreateMacroLinkCommand = new CommandHandler(() =>
                    {
                        var context = new ContextualHelp(ContextualHelpType.ContextId, "HID_HOW_TO_CREATE_MACRO");
                        context.Launch();
                    });
                }
                return _howToCreateMacroLinkCommand;
            }
        }

        /// <summary>
        /// Creation runs in a fixed order: status check, name and language dialog, template
        /// install, SDK version setup, adding the module, edit and build, tracking, and finally
        /// insertion into the tree and selection. Each early return happens before a module exists,
        /// so none of them leaves anything to undo.
        /// </summary>
        public CommandHandler CreateMacroModuleCommand
        {
            get
            {
                if (_createMacroModuleCommand == null)
                {
                    _createMacroModuleCommand = new CommandHandler(() =>
                    {
                        // Declared outside the try so the catch blocks can roll back a partly
                        // finished creation.
                        MacroModule macroModule = null;
                        MacroModuleTreeItemViewModel mmvm = null;
                        try
                        {
                            var status = MacroManagerUtility.GetMacroStatus(_dbMacroManager);
                            // Only the missing-components status diverts here; any other status
                            // continues to the dialog.
                            if (status == MacrosStatus.MacrosRequiredComponentMissing)
                            {
                                MissingComponentsCommand.Execute(Resources.String_CreateMissingComponentTitle);
                                return;
                            }

                            var viewModel = new CreateNewModuleViewModel(_application, _mainWindowHandle);
                            var dialog = new CreateNewModuleDialog() { DataContext = viewModel };
                            dialog.SetParent(_mainWindowHandle);
                            // Cancelling or closing the dialog (a result of false or null) ends
                            // the command with no changes.
                            if (dialog.ShowDialog() != true)
                                return;

                            // A failed template install is reported with its own dialog and a
                            // journal entry, and creation stops before any module is added.
                            if (!MacroUtility.InstallMacroTemplate())
                            {
                                var dlg = new MacroTemplateErrorDialog()
                                {
                                    DataContext = new MacroTemplateErrorViewModel()
                                };
                                dlg.SetParent(_mainWindowHandle);
                                dlg.ShowDialog();
                                _application.WriteJournalComment(Resources.String_MacroTemplateErrorMessage, true);
                                return;
                            }

                            MacroUtility.SetupDotNetSDKVersion();

                            var settings = new ModuleSettings(viewModel.ModuleName, MacroManagerUtility.GetMacroLanguageType(viewModel.Language));
                            // The module is added for the MacroEnvironment.Dynamo environment,
                            // with a ModuleMaker bound to this application.
                            macroModule = _uiMacroManager.AddModule(settings, MacroEnvironment.Dynamo, new ModuleMaker(_application));
                            // A null result clears the selection and raises
                            // NewMoudleMissingException, which the first catch handles. At that
                            // point macroModule is still null, so nothing is removed.
                            if (macroModule == null)
                            {
                                SelectedMacroItem = null;
                                throw new NewMoudleMissingException("Failed to create macro module.");
                            }
                            // Edit and build run before the tree item exists, so a failure here
                            // removes the module from the manager but leaves no tree item to
                            // remove.
                            MacroUtility.Edit(macroModule);
                            MacroUtility.Build(macroModule);
                            MacroManagerAnalytics.Instance.TrackMacroModuleCreated(macroModule);

                            // The new item is appended at the end and selected, which also
                            // refreshes every selection-dependent flag.
                            mmvm = new MacroModuleTreeItemViewModel(_application, macroModule);
                            MacroModuleViewModels.Add(mmvm);
                            SelectedMacroItem = mmvm;
                        }
                        catch (NewMoudleMissingException e)
                        {
                            // Removes any module that was already added, journals the message,
                            // then shows the generic error dialog.
                            if (macroModule != null)
                                _uiMacroManager?.RemoveModule(macroModule);
                            _application.WriteJournalComment(Resources.String_CreateMacroModuleException + ": " + e.Message, true);
                            ExceptionCommand.Execute(null);
                        }
                        catch(ProjectFileMissingException e)
                        {
                            // A missing project file rolls the module back the same way, but the
                            // user gets a specific task dialog instead of the generic error
                            // dialog.
                            if (macroModule != null)
                                _uiMacroManager?.RemoveModule(macroModule);
                            _application.WriteJournalComment(Resources.String_CreateMacroModuleException + ": " + e.Message, true);
                            var dlg = new TaskDialog(Resources.String_ModuleCreationFailureTitle)
                            {
                                MainInstruction = Resources.String_ModuleCreationFailureMainInstruction,
                                TitleAutoPrefix = false,
                                MainContent = Resources.String_ModuleCreationFailureContent,
                                CommonButtons = TaskDialogCommonButtons.Ok
                            };
                            dlg.Show();
                        }
                        catch (System.Exception e)
                        {
                            // Any other failure rolls back both the tree item and the module. mmvm
                            // is non-null only when the failure came after the item was created,
                            // that is, during Add or while setting the selection.
                            if (mmvm != null)
                                MacroModuleViewModels.Remove(mmvm);
                            if (macroModule != null)
                                _uiMacroManager?.RemoveModule(macroModule);
                            _application.WriteJournalComment(Resources.String_CreateMacroModuleException + ": " + e.Message, true);
                            ExceptionCommand.Execute(null);
                        }
                    });
                }
                return _createMacroModuleCommand;
            }
        }

        /// <summary>
        /// Returns silently when the database manager was never obtained. Otherwise it re-checks
        /// the status, diverting to the missing-components dialog with the edit title, and then
        /// lets the selected module or macro start editing. With no selection nothing happens.
        /// </summary>
        public CommandHandler EditMacroCommand
        {
            get
            {
                if (_editMacroCommand == null)
                {
                    _editMacroCommand = new CommandHandler(() =>
                    {
                        try
                        {
                            if (_dbMacroManager == null)
                                return;

                            var status = MacrosStatus.MacrosRequiredComponentMissing;
                            status = MacroManagerUtility.GetMacroStatus(_dbMacroManager);
                            if (status == MacrosStatus.MacrosRequiredComponentMissing)
                            {
                                MissingComponentsCommand.Execute(Resources.String_EditMissingComponentTitle);
                                return;
                            }

                            SelectedMacroItem?.Edit();
                        }
                        catch (ProjectFileMissingException e)
                        {
                            _application.WriteJournalComment(Resources.String_CreateMacroModuleException + ": " + e.Message, true);
                            // A missing project file is reported with the edit-failure task dialog
                            // rather than the generic error dialog.
                            var dlg = new TaskDialog(Resources.String_ModuleEditFailureTitle)
                            {
                                MainInstruction = Resources.String_ModuleEditFailureMainInstruction,
                                TitleAutoPrefix = false,
                                MainContent = Resources.String_ModuleEditFailureContent,
                                CommonButtons = TaskDialogCommonButtons.Ok
                            };
                            dlg.Show();
                        }
                        catch (System.Exception e)
                        {
                            _application.WriteJournalComment(Resources.String_EditMacroModuleException + ": " + e.Message, true);
                            ExceptionCommand.Execute(null);
                        }
                    });
                }
                return _editMacroCommand;
            }
        }

        /// <summary>
        /// The status is refreshed only when the path dialog returns true; cancelling leaves it as
        /// it was.
        /// </summary>
        public CommandHandler ConfigPathCommand
        {
            get
            {
                if (_configPathCommand == null)
                {
                    _configPathCommand = new CommandHandler(() =>
                    {
                        try
                        {
                            var viewModel = new MacroConfigPathViewModel();
                            var dialog = new MacroPathSettingDialog() { DataContext = viewModel };
                            dialog.SetParent(_mainWindowHandle);
                            if (dialog.ShowDialog() == true)
                            {
                                MacrosStatus = MacroManagerUtility.GetMacroStatus(_dbMacroManager);
                            }
                        }
                        catch (System.Exception e) 
                        {
                            _application.WriteJournalComment(Resources.String_ConfigPathException + ": " + e.Message, true);
                            ExceptionCommand.Execute(null);
                        }
                    });
                }
                return _configPathCommand;
            }
        }

        /// <summary>
        /// Only module rows can be deleted, so a macro row or no selection makes this a no-op.
        /// After a confirmed delete, the selection moves to the item that now sits at the deleted
        /// one's index, or to the new last item.
        /// </summary>
        public CommandHandler DeleteMacroModuleCommand
        {
            get
            {
                if (_deleteMacroModuleCommand == null)
                {
                    _deleteMacroModuleCommand = new CommandHandler(() =>
                    {
                        if (SelectedMacroItem is not MacroModuleTreeItemViewModel selectedMacroModule)
                            return;

                        try
                        {
                            var taskDialog = new TaskDialog(Resources.String_DeleteModuleTitle)
                            {
                                TitleAutoPrefix = false,
                                MainInstruction = Resources.String_DeleteModuleMainInstructions,
                                CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                                MainIcon = TaskDialogIcon.TaskDialogIconWarning
                            };
                            if (taskDialog.Show() != TaskDialogResult.Yes)
                                return;
                            // The index is taken before removal so the next selection can stay at
                            // the same position. Deleting index 2 of 4 leaves 3 items and selects
                            // index 2. Deleting index 3 of 4 clamps 3 to 2. Deleting the only item
                            // gives tmp = -1, raised to 0, and the selection is cleared.
                            var tmp = MacroModuleViewModels.IndexOf(selectedMacroModule);
                            // If removal from the UI manager throws, the tree item stays in place,
                            // and the catch journals the error and shows the error dialog.
                            _uiMacroManager?.RemoveModule(selectedMacroModule.MacroModule);
                            MacroModuleViewModels.Remove(SelectedMacroItem as MacroModuleTreeItemViewModel);
                            if (MacroModuleViewModels.Count <= tmp)
                                tmp = MacroModuleViewModels.Count - 1;
                            if (tmp < 0)
                                tmp = 0;

                            // The Any and Count test covers the empty tree, where index 0 does not
                            // exist.
                            if (MacroModuleViewModels.Any() && MacroModuleViewModels.Count > tmp)
                                SelectedMacroItem = MacroModuleViewModels[tmp];
                            else
                                SelectedMacroItem = null;
                        }
                        catch (System.Exception e)
                        {
                            _application.WriteJournalComment(Resources.String_DeleteMacroModuleException + ": " + e.Message, true);
                            ExceptionCommand.Execute(null);
                        }
                    });
                }
                return _deleteMacroModuleCommand;
            }
        }

        #endregion Commands
    }

    /// <summary>
    /// Tree row for one module. It stores only the module name in Text and rebuilds its macro
    /// children from the live module in Update.
    /// </summary>
    public class MacroModuleTreeItemViewModel : MacroItemViewModel
    {
        #region Fields
        private bool _isBuildSucceeded;
        #endregion Fields

        #region Properties
        /// <summary>
        /// Looked up by the stored name on every read rather than cached, so each access in Update
        /// and BuildStatusToolTip queries again.
        /// </summary>
        internal override MacroModule MacroModule
        {
            get
            {
                return MacroManagerUtility.GetMacroModule(_application, Text);
            }
        }

        #endregion Properties

        #region Constructor
        /// <summary>
        /// Update runs here so the children and the build flag are set before the item is added to
        /// any collection.
        /// </summary>
        public MacroModuleTreeItemViewModel(Application application, MacroModule module)
        {
            _application = application;
            Text = module.Name;
            Update();
        }
        #endregion Constructor

        #region Prpoerties
        public bool IsBuildSucceeded
        {
            get => _isBuildSucceeded;
            set => SetProperty(ref _isBuildSucceeded, value);
        }
        /// <summary>
        /// A loaded module gets no tooltip (null). A module that cannot be found, ProjectNotFound,
        /// and any status not listed all map to the corrupt tooltip.
        /// </summary>
        public string BuildStatusToolTip
        {
            get
            {
                ModuleStatus? status = MacroModule?.ModuleStatus;
                if (status == null)
                    return Resources.String_CorruptToolTip;
                switch (status)
                {
                    case ModuleStatus.Loaded:
                        return null;
                    case ModuleStatus.Failed:
                        return Resources.String_BuildFailedToolTip;
                    case ModuleStatus.LoadFailed:
                        return Resources.String_LoadFailedToolTip;
                    case ModuleStatus.Disabled:
                        return Resources.String_DisabledToolTip;
                    case ModuleStatus.ProjectNotFound:
                        return Resources.String_CorruptToolTip;
                    case ModuleStatus.NoModulePath:
                        return Resources.String_NotBuildToolTip;
                    default:
                        return Resources.String_CorruptToolTip;
                }
            }
        }

        public bool IsMacroModule
        {
            get => true;
        }
        #endregion Prpoerties

        #region Methods
        /// <summary>
        /// Re-announces the tooltip and rebuilds the children from scratch each time. A Disabled
        /// module counts as built successfully but, like a failed one, gets no children, because
        /// only Loaded modules list their macros. Null bindings from the module are skipped.
        /// </summary>
        internal void Update()
        {
            OnPropertyChanged(nameof(BuildStatusToolTip));
            Children.Clear();
            if (MacroModule != null)
            {
                // Each ModuleStatus read here goes through the MacroModule property, so each one
                // performs a fresh lookup by name.
                IsBuildSucceeded = MacroModule.ModuleStatus == ModuleStatus.Loaded ||
                    MacroModule.ModuleStatus == ModuleStatus.Disabled;
                if (MacroModule.ModuleStatus == ModuleStatus.Loaded && MacroModule.Any())
                {
                    var bindings = from binding in MacroModule where binding != null select binding;
                    foreach(var binding in bindings)
                    {
                        var macroTreeItem = new MacroTreeItemViewModel(_application, binding, this);
                        Children.Add(macroTreeItem);
                    }
                }
            }
        }
        #endregion Methods
    }

    /// <summary>
    /// Data context for the operation-failed dialog; its only member is the command that opens the
    /// matching help topic.
    /// </summary>
    public class MacroOperationErrorViewModel : ViewModelBase
    {
        private CommandHandler _macroOperationErrorHyperLinkHelpCommand;
        public MacroOperationErrorViewModel()
        {
        }


        public CommandHandler MacroOperationErrorHyperLinkHelpCommand
        {
            get
            {
                if (_macroOperationErrorHyperLinkHelpCommand == null)
                {
                    _macroOperationErrorHyperLinkHelpCommand = new CommandHandler(() =>
                    {
                        var context = new ContextualHelp(ContextualHelpType.ContextId, "HID_MACRO_OPERATION_ERROR");
                        context.Launch();
                    });
                }
                return _macroOperationErrorHyperLinkHelpCommand;
            }
        }
    }

    /// <summary>
    /// Data context for the template-error dialog, exposing the command that opens the matching
    /// help topic.
    /// </summary>
    public class MacroTemplateErrorViewModel : ViewModelBase
    {
        private CommandHandler _templateErrorHyperLinkCommand;
        public MacroTemplateErrorViewModel()
        {
        }

        public CommandHandler TemplateErrorHyperLinkCommand
        {
            get
            {
                if (_templateErrorHyperLinkCommand == null)
                {
                    _templateErrorHyperLinkCommand = new CommandHandler(() =>
                    {
                        var context = new ContextualHelp(ContextualHelpType.ContextId, "HID_INSTALLED_MACRO_TEMPLATE_ERROR");
                        context.Launch();
                    });
                }
                return _templateErrorHyperLinkCommand;
            }
        }
    }

    /// <summary>
    /// Tree row for a single macro. It keeps the macro name in Text and the owning module's name in
    /// a field, and resolves the live module or macro from them on demand.
    /// </summary>
    public class MacroTreeItemViewModel : MacroItemViewModel
    {
        private readonly string _macroModuleName;
        public MacroTreeItemViewModel(Application application, MacroBinding macro, MacroItemViewModel parent)
        {
            _application = application;
            Text = macro.Name;
            Parent = parent;
            // The module name is captured once, so later lookups find the module only while it
            // keeps this name.
            _macroModuleName = macro.MacroModule.Name;
        }

        internal override MacroModule MacroModule
        {
            get
            {
                return MacroManagerUtility.GetMacroModule(_application, _macroModuleName);
            }
        }

        /// <summary>
        /// Runs the macro only if it can still be found; a null lookup does nothing. Any exception
        /// from the run is shown in a task dialog whose expanded content holds the full exception
        /// text, and it is not rethrown.
        /// </summary>
        internal void Execute()
        {
            try
            {
                Macro?.Execute();
            }
            catch(System.Exception e)
            {
                var taskDialog = new TaskDialog(Resources.String_RunMacroFailedTitle)
                {
                    TitleAutoPrefix = false,
                    MainInstruction = string.Format(Resources.String_RunMacroFailedMainInstructions, Text),
                    ExpandedContent = string.Format(Resources.String_RunMacroFailedExpandedContent, System.Environment.NewLine, System.Environment.NewLine, e.ToString()),
                };
                taskDialog.Show();
            }
        }

        /// <summary>
        /// Resolved from the module name and the macro name on every read.
        /// </summary>
        internal MacroBinding Macro
        {
            get
            {
                return MacroManagerUtility.GetMacro(_application, _macroModuleName, Text);
            }
        }
    }

    /// <summary>
    /// Base class shared by all the view models here, providing INotifyPropertyChanged.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Compares with object.Equals, so reference types without their own Equals are compared by
        /// identity; when the values are equal it returns false and raises nothing.
        /// CallerMemberName fills in the calling setter's name, so setters need not pass one.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (object.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
