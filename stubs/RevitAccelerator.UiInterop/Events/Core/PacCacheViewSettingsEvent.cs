// Stand-in for the accelerator's UI interop library: the core's cache figures and settings, sent to the UI.
using RevitAccelerator.UiInterop.Eventing;

namespace RevitAccelerator.UiInterop.Events.Core
{
    public class PacCacheViewSettingsEvent : PacEvent
    {
        public string RootCachePath { get; set; }
        public long TotalStorageAvailableBytes { get; set; }
        public long UsedSpaceBytes { get; set; }
        public int DiskCacheLimitGB { get; set; }
        public int DiskCacheLimitDefaultConfigGB { get; set; }
    }
}
