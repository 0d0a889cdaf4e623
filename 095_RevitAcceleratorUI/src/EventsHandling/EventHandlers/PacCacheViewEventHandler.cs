/*
 * Applies a PacCacheViewSettingsEvent to the settings view model on the UI thread. Each cache and
 * storage value is copied through PacSettingsModel, and then UpdateViewModel recomputes what is
 * shown. Events of any other type are ignored.
 */
using System;
using RevitAccelerator.UI.EventsHandling.UIModels;
using RevitAccelerator.UiInterop.Eventing;
using RevitAccelerator.UiInterop.Events.Core;

namespace RevitAccelerator.UI.EventsHandling.EventHandlers
{
    public class PacCacheViewEventHandler : MainThreadPacEventHandler
    {
        private readonly PacSettingsModel _pacSettingsModel;

        public PacCacheViewEventHandler(PacSettingsModel pacSettingsModel)
        {
            _pacSettingsModel = pacSettingsModel;
        }

        public override Type PacEventType => typeof(PacCacheViewSettingsEvent);

        protected override void HandleInMainThread(PacEvent evnt)
        {
            var e = evnt as PacCacheViewSettingsEvent;
            if (e == null) return;

            _pacSettingsModel.SetDiskCacheLimitDefaultConfigGB(e.DiskCacheLimitDefaultConfigGB);
            _pacSettingsModel.SetRootCachePath(e.RootCachePath);
            _pacSettingsModel.SetTotalStorageAvailableBytes(e.TotalStorageAvailableBytes);
            _pacSettingsModel.SetUsedSpaceBytes(e.UsedSpaceBytes);
            // Sets both the requested and the actual limit to the value reported.
            _pacSettingsModel.SetDiskCacheLimitGB(e.DiskCacheLimitGB);
            // Runs last, so SetUIProperties sees all five new values and never a partial mix.
            _pacSettingsModel.UpdateViewModel();
        }
    }
}
