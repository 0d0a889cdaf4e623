/*
 * Decides what a click on the tray icon does. When a form deactivates within 500 ms of the mouse
 * last moving over the icon, the next click is treated as the same gesture that closed the form
 * and is ignored once. Otherwise a click opens the settings popup, or activates the edit dialog
 * when that dialog is visible.
 */
using System;

namespace RevitAccelerator.UI.SystemTray
{
    public class SystemTrayClickToggler : ISystemTrayClickToggler
    {
        private DateTime _moveOverTimestamp;

        private bool _separateClick;

        private readonly Action _showSettingsPopupWindow;

        private readonly Action _activateEditSettingsWindow;

        private readonly object _locker = new object();

        private bool _settingsFormIsVisible;

        public SystemTrayClickToggler(Action showSettingsPopupWindow, Action activateEditSettingsWindow)
        {
            // Starting one second back means a deactivation before any mouse move counts as a
            // separate click.
            _moveOverTimestamp = DateTime.Now.AddSeconds(-1);
            _showSettingsPopupWindow = showSettingsPopupWindow;
            _activateEditSettingsWindow = activateEditSettingsWindow;
            _separateClick = true;
        }

        public void OnFormDeactivated()
        {
            var activationTime = DateTime.Now - _moveOverTimestamp;
            lock (_locker)
            {
                // Example: a deactivation 200 ms after a mouse move stores false, so the following
                // click does nothing.
                _separateClick = activationTime.TotalMilliseconds > 500;
            }

        }

        public void OnIconMouseClick()
        {
            var separateClick = false;
            lock (_locker)
            {
                // Reading and resetting under one lock means at most one click is suppressed per
                // deactivation.
                separateClick = _separateClick;
                _separateClick = true;
            }
            if (separateClick)
            {
                if (_settingsFormIsVisible)
                {
                    _activateEditSettingsWindow.Invoke();
                }
                else
                {
                    _showSettingsPopupWindow.Invoke();
                }
            }
        }

        public void OnIconMouseMove()
        {
            _moveOverTimestamp = DateTime.Now;
        }

        public void OnEditSettingFormIsVisibleChanged(bool isVisible)
        {
            _settingsFormIsVisible = isVisible;
        }
    }
}
