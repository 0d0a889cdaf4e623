// Stand-in for the accelerator's UI interop library: one direction of the channel between the core and the UI.
namespace RevitAccelerator.UiInterop.Eventing
{
    public interface IPacEventManager
    {
        void Register(IPacEventHandler handler);

        void Send(PacEvent evnt);
    }
}
