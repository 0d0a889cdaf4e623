/*
 * Keeps the tray icon in step with cache usage, changing it only when usage moves into a different
 * range. For example, with bounds 98 and 100, going from 50% to 60% stays in the 98 range and does
 * nothing, while reaching 99% picks the 100 range and calls OnUpdateTrayIcon.
 */
using RevitAccelerator.UI.Helpers;
using RevitAccelerator.UI.SystemTray;

namespace RevitAccelerator.UI.EventsHandling.UIModels
{
    public class SystemTrayIconModel
    {
        private readonly ISystemTrayIcon _systemTrayIcon;
        /// <summary>
        /// Null until the first update, so the first call always sets the icon.
        /// </summary>
        private TakenSpaceRange _prevLocatedCacheSpaceRange;

        public SystemTrayIconModel(ISystemTrayIcon systemTrayIcon)
        {
            _systemTrayIcon = systemTrayIcon;
        }

        public virtual void UpdateData(long usedSpaceBytes, long totalStorageAvailableBytes)
        {
            var newSpaceRange =
                TakenSpaceRange.SelectLocatedCacheSpaceRange(usedSpaceBytes, totalStorageAvailableBytes);
            if (_prevLocatedCacheSpaceRange == null ||
                _prevLocatedCacheSpaceRange.PercentBound != newSpaceRange.PercentBound)
            {
                _prevLocatedCacheSpaceRange = newSpaceRange;
                _systemTrayIcon.OnUpdateTrayIcon(newSpaceRange);
            }
        }
    }
}
