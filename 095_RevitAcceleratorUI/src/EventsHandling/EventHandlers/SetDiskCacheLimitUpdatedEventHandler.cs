/*
 * Passes the result carried by a SetDiskCacheLimitUpdatedEvent to PacSettingsModel on the UI
 * thread, which hands it on to the settings view model's HandleCacheLimitChanged. Events of other
 * types are ignored.
 */
using System;
using RevitAccelerator.UI.EventsHandling.UIModels;
using RevitAccelerator.UiInterop.Eventing;
using RevitAccelerator.UiInterop.Events.Core;

namespace RevitAccelerator.UI.EventsHandling.EventHandlers
{
    public class SetDiskCacheLimitUpdatedEventHandler : MainThreadPacEventHandler
    {
        private readonly PacSettingsModel _pacSettingsModel;

        public SetDiskCacheLimitUpdatedEventHandler(PacSettingsModel pacSettingsModel)
        {
            _pacSettingsModel = pacSettingsModel;
        }

        public override Type PacEventType => typeof(SetDiskCacheLimitUpdatedEvent);

        protected override void HandleInMainThread(PacEvent evnt)
        {
            var r = evnt as SetDiskCacheLimitUpdatedEvent;
            if (r == null) return;

            _pacSettingsModel.RaiseDiskCacheLimitChanged(r.Result);
        }
    }
}
