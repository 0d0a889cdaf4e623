namespace RevitAccelerator.UI.SystemTray
{
    /// <summary>
    /// Decides what a click on the tray icon opens, from the mouse and the windows' state.
    /// </summary>
    public interface ISystemTrayClickToggler
    {
        void OnFormDeactivated();

        void OnIconMouseClick();

        void OnIconMouseMove();

        void OnEditSettingFormIsVisibleChanged(bool isVisible);
    }
}
