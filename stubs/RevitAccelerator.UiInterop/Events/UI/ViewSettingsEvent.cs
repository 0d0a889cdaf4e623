// Stand-in for the accelerator's UI interop library: the UI asks the core for its cache figures and settings.
using RevitAccelerator.UiInterop.Eventing;

namespace RevitAccelerator.UiInterop.Events.UI
{
    public class ViewSettingsEvent : PacEvent
    {
    }
}
