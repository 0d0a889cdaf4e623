/*
 * Links the settings view model to the core. Setters copy values received from the core into
 * AcceleratorSettingsViewModel, while the Request and Submit methods send UI-to-core events
 * through the event manager. Setters only assign properties; UpdateViewModel must be called after
 * them so that SetUIProperties recomputes the displayed state. Limit-change results come back
 * through RaiseDiskCacheLimitChanged.
 */
using RevitAccelerator.UI.ViewModels;
using RevitAccelerator.UiInterop.Events.Core;
using RevitAccelerator.UiInterop.Events.UI;

namespace RevitAccelerator.UI.EventsHandling.UIModels
{
    public class PacSettingsModel
    {
        private readonly UiInterop.Eventing.IPacEventManager _uiToCoreEventManager;
        private readonly AcceleratorSettingsViewModel _settingsViewModel;

        public PacSettingsModel(UiInterop.Eventing.IPacEventManager uiToCoreEventManager,
            AcceleratorSettingsViewModel viewModel)
        {
            _uiToCoreEventManager = uiToCoreEventManager;
            _settingsViewModel = viewModel;
        }

        public void SetRootCachePath(string value)
        {
            _settingsViewModel.RootCachePath = value;
        }

        public void SetTotalStorageAvailableBytes(long value)
        {
            _settingsViewModel.TotalStorageAvailableBytes = value;
        }

        public void SetUsedSpaceBytes(long value)
        {
            _settingsViewModel.UsedSpaceBytes = value;
        }

        public void SetDiskCacheLimitGB(int value)
        {
            _settingsViewModel.DiskCacheLimitGB = value;
            // Both limits take the core's value, so they are equal until the view model changes
            // one of them.
            _settingsViewModel.ActualDiskCacheLimitGB = value;
        }

        public void SetDiskCacheLimitDefaultConfigGB(int value)
        {
            _settingsViewModel.DiskCacheLimitDefaultConfigGB = value;
        }

        public virtual void UpdateViewModel()
        {
            _settingsViewModel.SetUIProperties();
        }


        public virtual void RequestDataFromCore()
        {
            // The request carries no data, and nothing here waits for or returns a reply.
            var evnt = new ViewSettingsEvent();
            _uiToCoreEventManager.Send(evnt);
        }

        public virtual void SubmitNewCacheLimit(int cacheSizeGB)
        {
            // The limit is sent exactly as given, in GB; no range check is done here.
            var evnt = new SetDiskCacheLimitEvent
            {
                NewLimitInGB = cacheSizeGB
            };
            _uiToCoreEventManager.Send(evnt);
        }

        public virtual void SubmitDefaultCacheLimit()
        {
            // Asks the core to apply its default limit; the event carries no value.
            var evnt = new SetDefaultDiskCacheLimitEvent();
            _uiToCoreEventManager.Send(evnt);
        }

        public virtual void RaiseDiskCacheLimitChanged(SetDiskCacheLimitUpdateResult result)
        {
            // Hands the result straight to the view model, which decides how to react.
            _settingsViewModel.HandleCacheLimitChanged(result);
        }
    }
}
