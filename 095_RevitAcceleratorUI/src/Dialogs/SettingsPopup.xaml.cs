/*
 * Settings popup window that shows an AcceleratorSettingsViewModel and reloads its theme resources
 * when told of a new theme. Closing it only hides it, so the same instance can be shown again. On
 * load it places itself at the bottom right of the desktop work area, and each activation
 * refreshes the view model. The menu button runs a callback supplied by the owner to open the
 * edit-settings dialog.
 */
using System;
using System.ComponentModel;
using Autodesk.Extensions;
using RevitAccelerator.UI.Helpers;
using RevitAccelerator.UI.SystemTray;
using RevitAccelerator.UI.ThemeObserver;
using RevitAccelerator.UI.Utils;
using RevitAccelerator.UI.ViewModels;

namespace RevitAccelerator.UI.Dialogs
{
    public partial class SettingsPopup : IUIElementObserver
    {
        private readonly Action _openEditSettingsDialog;
        private readonly ISystemTrayClickToggler _systemTrayClickToggler;

        public SettingsPopup(AcceleratorSettingsViewModel viewModel, Action openEditSettingsDialog,
            ISystemTrayClickToggler systemTrayClickToggler)
        {
            InitializeComponent();
            DataContext = viewModel;
            _openEditSettingsDialog = openEditSettingsDialog;
            _systemTrayClickToggler = systemTrayClickToggler;
        }

        public void SetTheme(AppTheme theme)
        {
            // Clearing first keeps only one theme dictionary merged, so switching themes doesn't
            // stack resources.
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(CommonUtils.GetAppThemeResourceDictionary(theme));
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            Check.IsNotNull(e, nameof(e));

            // Cancelling the close keeps the window alive, so every Close() call, including the
            // one below, only hides it.
            Visibility = System.Windows.Visibility.Hidden;
            e.Cancel = true;
        }

        private void OnMenuButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            _openEditSettingsDialog();
        }

        private void Close(object sender, EventArgs e)
        {
            // Tells the tray toggler that the popup was deactivated before the window is hidden.
            _systemTrayClickToggler.OnFormDeactivated();
            Close();
        }

        private void WindowLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ShowInTaskbar = false;
            var desktopWorkingArea = System.Windows.SystemParameters.WorkArea;

            // Sits 10 units from the right edge and flush with the bottom of the work area; for
            // example, a work area 1920 wide and a window 300 wide gives Left = 1610.
            Left = desktopWorkingArea.Width - Width - 10;
            Top = desktopWorkingArea.Height - Height;
        }

        private void WindowActivated(object sender, EventArgs e)
        {
            (DataContext as AcceleratorSettingsViewModel).Refresh();
        }
    }
}
