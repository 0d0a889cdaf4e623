// Stand-in for the accelerator's UI interop library: how a change of the disk cache limit went.
namespace RevitAccelerator.UiInterop.Events.Core
{
    public enum SetDiskCacheLimitUpdateResult
    {
        Success,
        Failure,
        InvalidFormat,
        FailureDueToMinimum,
        FailureDueToMaximum,
    }
}
