// Stand-in for the accelerator's UI interop library: the UI asks the core to put the disk cache limit back to its default.
using RevitAccelerator.UiInterop.Eventing;

namespace RevitAccelerator.UiInterop.Events.UI
{
    public class SetDefaultDiskCacheLimitEvent : PacEvent
    {
    }
}
