// Stand-in for the accelerator's UI interop library: the base of every event sent between the core and the UI.
namespace RevitAccelerator.UiInterop.Eventing
{
    public abstract class PacEvent
    {
    }
}
