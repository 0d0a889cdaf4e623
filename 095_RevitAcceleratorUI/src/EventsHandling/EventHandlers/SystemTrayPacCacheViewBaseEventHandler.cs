/*
 * Handles the same PacCacheViewSettingsEvent type as the settings handler, but passes only the
 * used and total storage bytes to SystemTrayIconModel, which decides whether the tray icon should
 * change. HandleInMainThread is sealed, so subclasses can't replace this step.
 */
using System;
using RevitAccelerator.UI.EventsHandling.UIModels;
using RevitAccelerator.UiInterop.Eventing;
using RevitAccelerator.UiInterop.Events.Core;

namespace RevitAccelerator.UI.EventsHandling.EventHandlers
{
    public class SystemTrayPacCacheViewBaseEventHandler : MainThreadPacEventHandler
    {
        private readonly SystemTrayIconModel _systemTrayIconModel;

        public SystemTrayPacCacheViewBaseEventHandler(SystemTrayIconModel systemTrayIconModel)
        {
            _systemTrayIconModel = systemTrayIconModel;
        }

        public override Type PacEventType => typeof(PacCacheViewSettingsEvent);

        protected sealed override void HandleInMainThread(PacEvent evnt)
        {
            var e = evnt as PacCacheViewSettingsEvent;
            if (e == null) return;

            _systemTrayIconModel.UpdateData(e.UsedSpaceBytes, e.TotalStorageAvailableBytes);
        }
    }
}
