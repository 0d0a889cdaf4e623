/*
 * Wraps a Windows Forms tray icon that forwards mouse moves and clicks to the click toggler. The
 * icon image depends on both the current space range and the theme, and a change to either redraws
 * it. The icon stays hidden until Display is called.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RevitAccelerator.UI.Helpers;
using RevitAccelerator.UI.Properties;
using RevitAccelerator.UI.ThemeObserver;

namespace RevitAccelerator.UI.SystemTray
{
    public sealed class SystemTrayIcon : IUIElementObserver, ISystemTrayIcon, IDisposable
    {
        private readonly NotifyIcon _trayIcon;

        private TakenSpaceRange _spaceRange;

        private AppTheme _theme;

        public SystemTrayIcon(ISystemTrayClickToggler systemTrayClickToggler)
        {
            _trayIcon = new NotifyIcon() { Text = Resources.AppName_Full };
            _trayIcon.MouseMove += (s, e) => systemTrayClickToggler.OnIconMouseMove();
            _trayIcon.Click += (s, e) => systemTrayClickToggler.OnIconMouseClick();

            // The default range gives the icon an image source before core reports real usage.
            _spaceRange = TakenSpaceRange.GetDefault();
        }


        public void OnUpdateTrayIcon(TakenSpaceRange spaceRange)
        {
            _spaceRange = spaceRange;
            UpdateIcon();
        }

        public void SetTheme(AppTheme theme)
        {
            _theme = theme;
            UpdateIcon();
        }


        public void Display()
        {
            _trayIcon.Visible = true;
        }


        public void Dispose()
        {
            _trayIcon?.Dispose();
            GC.SuppressFinalize(this);
        }

        private void UpdateIcon()
        {
            // Only AppTheme.Dark selects the dark image; every other theme value selects the light
            // image.
            _trayIcon.Icon = _theme == AppTheme.Dark ? _spaceRange.DarkIcon : _spaceRange.LightIcon;
        }
    }
}
