using RevitAccelerator.UI.Helpers;

namespace RevitAccelerator.UI.SystemTray
{
    /// <summary>
    /// The tray icon, which shows how full the cache is.
    /// </summary>
    public interface ISystemTrayIcon
    {
        void OnUpdateTrayIcon(TakenSpaceRange spaceRange);
    }
}
