/*
 * Builds the tray icon, the settings popup, the edit-settings dialog and one shared settings view
 * model, then registers the three UI pieces with a theme observable and applies the current
 * Windows theme. A single click toggler is shared by the tray icon and both dialogs, so tray
 * clicks and dialog state feed one decision about which dialog to show. SetupCommunicationWithCore
 * must run before DisplaySystemTray, because DisplaySystemTray sends through the UI-to-core
 * manager that only SetupCommunicationWithCore assigns. Replies from core reach handlers that
 * update the settings model and the tray icon model.
 */
using System;
using System.Linq;
using System.Windows;
using Autodesk.Extensions;
using RevitAccelerator.UI.Dialogs;
using RevitAccelerator.UI.EventsHandling.EventHandlers;
using RevitAccelerator.UI.EventsHandling.UIModels;
using RevitAccelerator.UI.Helping;
using RevitAccelerator.UI.SystemTray;
using RevitAccelerator.UI.ThemeObserver;
using RevitAccelerator.UI.Utils;
using RevitAccelerator.UI.ViewModels;
using RevitAccelerator.UiInterop.Eventing;
using RevitAccelerator.UiInterop.Events.UI;

namespace RevitAccelerator.UI
{
    public sealed class PacUIApp : IDisposable
    {
        private readonly SystemTrayIcon _trayIcon;

        private readonly SettingsPopup _mainPopupDialog;

        private readonly EditSettingsDialog _editSettingsDialog;

        private readonly ThemeObservable _uiObservable;

        private readonly AcceleratorSettingsViewModel _acceleratorSettingsViewModel;

        private IPacEventManager _uiToCoreEventManager;


        public PacUIApp()
        {
            // Clicking the tray icon either opens the popup or, when the edit dialog is already
            // visible, brings that dialog forward.
            var trayToggler = new SystemTrayClickToggler(OpenSettingsPopupDialog, ActivateEditSettingsDialog);
            _trayIcon = new SystemTrayIcon(trayToggler);
            _acceleratorSettingsViewModel = new AcceleratorSettingsViewModel();
            _mainPopupDialog = new SettingsPopup(_acceleratorSettingsViewModel, OpenEditSettingsDialog, trayToggler);
            _editSettingsDialog = new EditSettingsDialog(_acceleratorSettingsViewModel, trayToggler);

            // The observable reads the machine theme when it is built; SetAppTheme then pushes
            // that theme to each element added here.
            _uiObservable = new ThemeObservable(new WindowsThemesProvider());
            _uiObservable.Add(_editSettingsDialog);
            _uiObservable.Add(_mainPopupDialog);
            _uiObservable.Add(_trayIcon);
            _uiObservable.SetAppTheme();
        }

        public void DisplaySystemTray()
        {
            // Asks core for the current settings and for help URLs of every known help item before
            // the icon becomes visible, so replies can fill the UI.
            _uiToCoreEventManager.Send(new ViewSettingsEvent());
            _uiToCoreEventManager.Send(new GetHelpItemUrlsEvent { ItemGuids = PacHelp.ItemLinks.Keys.ToList() });
            _trayIcon.Display();
        }

        public void SetupCommunicationWithCore(IPacEventManager uiToCoreEventManager, IPacEventManager coreToUiEventManager)
        {
            Check.IsNotNull(coreToUiEventManager, nameof(coreToUiEventManager));
            // The settings model gets the outgoing manager, and the view model gets the settings
            // model, so view model commands travel through it to core.
            var pacSettingsModel = new PacSettingsModel(uiToCoreEventManager, _acceleratorSettingsViewModel);
            _acceleratorSettingsViewModel.SetPacSettingsModel(pacSettingsModel);
            var systemTrayIconModel = new SystemTrayIconModel(_trayIcon);

            _uiToCoreEventManager = uiToCoreEventManager;

            // Handlers on the core-to-UI manager turn core events into updates of the tray icon
            // model and the settings model.
            coreToUiEventManager.Register(new SystemTrayPacCacheViewBaseEventHandler(systemTrayIconModel));
            coreToUiEventManager.Register(new SetDiskCacheLimitUpdatedEventHandler(pacSettingsModel));
            coreToUiEventManager.Register(new PacCacheViewEventHandler(pacSettingsModel));
            coreToUiEventManager.Register(new HelpItemUrlsFilledEventHandler());
        }



        public void Dispose()
        {
            _trayIcon?.Dispose();
            GC.SuppressFinalize(this);
        }

        private void OpenSettingsPopupDialog()
        {
            // The popup is forced topmost so it shows above other windows when opened from the
            // tray.
            _mainPopupDialog.Topmost = true;
            OpenWindowsDialog(_mainPopupDialog);
        }

        private void OpenEditSettingsDialog()
        {
            _editSettingsDialog.PrepareForm();
            OpenWindowsDialog(_editSettingsDialog);
        }

        /// <summary>
        /// ShowDialog is only called on a hidden window, because WPF throws if ShowDialog is called
        /// on a window that is already visible; ShowDialog blocks until the window closes.
        /// </summary>
        private void OpenWindowsDialog(Window window)
        {
            if (!window.IsVisible)
            {
                window.Activate();
                window.ShowDialog();
            }
        }

        private void ActivateEditSettingsDialog() => _editSettingsDialog.Activate(); 
    }
}
