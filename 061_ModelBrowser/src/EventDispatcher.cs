/*
 * Process-wide singleton that passes a parameter array to every registered observer. Observers are
 * identified by their Id rather than by reference.
 */
using System.Collections.Generic;

namespace ModelBrowser
{
    public sealed class EventDispatcher : IEventDispatcher
    {
        public static EventDispatcher Instance { get; } = new EventDispatcher();

        private readonly List<IEventObserver> eventObservers = new List<IEventObserver>();

        private EventDispatcher()
        {

        }

        public void AddObserver(IEventObserver observer)
        {
            // A duplicate Id is ignored, so the first instance registered with that Id is the one
            // kept.
            if (!eventObservers.Exists(item => item.Id == observer.Id))
            {
                eventObservers.Add(observer);
            }
        }

        public void RemoveObserver(IEventObserver observer)
        {
            eventObservers.RemoveAll(item => item.Id == observer.Id);
        }

        public void DispatchEvent(params object[] parameters)
        {
            // Observers must not add or remove observers inside HandleEvent, because the live list
            // is being enumerated.
            foreach (IEventObserver observer in eventObservers)
            {
                observer?.HandleEvent(parameters);
            }
        }
    }
}
