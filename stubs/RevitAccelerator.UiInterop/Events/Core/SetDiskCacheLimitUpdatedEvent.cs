// Stand-in for the accelerator's UI interop library: the core's answer to a change of the disk cache limit.
using RevitAccelerator.UiInterop.Eventing;

namespace RevitAccelerator.UiInterop.Events.Core
{
    public class SetDiskCacheLimitUpdatedEvent : PacEvent
    {
        public SetDiskCacheLimitUpdateResult Result { get; set; }
    }
}
