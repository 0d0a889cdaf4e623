// Stand-in for the accelerator's UI interop library: an in-process channel; a sent event goes, in order, to every handler
// registered for its type.
using System.Collections.Generic;
using System.Linq;

namespace RevitAccelerator.UiInterop.Eventing
{
    public class PacEventManager : IPacEventManager
    {
        private readonly List<IPacEventHandler> _handlers = new List<IPacEventHandler>();

        public void Register(IPacEventHandler handler)
        {
            lock (_handlers)
            {
                _handlers.Add(handler);
            }
        }

        public void Send(PacEvent evnt)
        {
            List<IPacEventHandler> handlers;
            lock (_handlers)
            {
                handlers = _handlers.Where(h => h.PacEventType.IsInstanceOfType(evnt)).ToList();
            }
            foreach (var handler in handlers)
            {
                handler.HandlePacEvent(evnt);
            }
        }
    }
}
