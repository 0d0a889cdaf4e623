// Stand-in for the accelerator's UI interop library: the UI asks the core for a new disk cache limit.
using RevitAccelerator.UiInterop.Eventing;

namespace RevitAccelerator.UiInterop.Events.UI
{
    public class SetDiskCacheLimitEvent : PacEvent
    {
        public int NewLimitInGB { get; set; }
    }
}
