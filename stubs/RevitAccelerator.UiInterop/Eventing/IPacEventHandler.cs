// Stand-in for the accelerator's UI interop library: a handler of one type of event.
using System;

namespace RevitAccelerator.UiInterop.Eventing
{
    public interface IPacEventHandler
    {
        Type PacEventType { get; }

        void HandlePacEvent(PacEvent evnt);
    }
}
