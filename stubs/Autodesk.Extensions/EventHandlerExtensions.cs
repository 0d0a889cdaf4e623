// Stand-in for the maker's extensions library: raises an event on each of its handlers, if it has any.
using System;

namespace Autodesk.Extensions
{
    public static class EventHandlerExtensions
    {
        public static void Multicast<TEventArgs>(this EventHandler<TEventArgs> handler, object sender, TEventArgs args)
        {
            if (handler == null)
            {
                return;
            }
            foreach (EventHandler<TEventArgs> each in handler.GetInvocationList())
            {
                each(sender, args);
            }
        }
    }
}
