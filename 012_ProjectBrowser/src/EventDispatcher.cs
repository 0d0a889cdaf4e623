/*
 * Names the event strings shared by senders and observers and provides one process-wide
 * dispatcher. Each event's parameter array goes to every registered observer in the order they
 * were added, and observers are told apart by their Id.
 */
using System.Collections.Generic;

namespace ProjectBrowser
{
    public static class EventConstants
    {
        public static string themeChanged = "ThemeChanged";
        public static string dataChanged = "ProjectBrowserChanged";
        public static string focusChanged = "FocusChanged";
        public static string docSavedAs = "DocSavedAs";
        public static string statusChanged = "StatusChanged";
    }

    public sealed class EventDispatcher : IEventDispatcher
    {
        public static EventDispatcher Instance { get; } = new EventDispatcher();

        private readonly List<IEventObserver> eventObservers = new List<IEventObserver>();

        private EventDispatcher() { }

        public void AddObserver(IEventObserver observer)
        {
            // Duplicates are judged by Id, not by reference, so two objects with equal Ids
            // register once.
            bool alreadyRegistered = eventObservers.Exists(item => item.Id == observer.Id);
            if (!alreadyRegistered)
                eventObservers.Add(observer);
        }

        public void RemoveObserver(IEventObserver observer)
        {
            // Removes every entry with a matching Id.
            eventObservers.RemoveAll(item => item.Id == observer.Id);
        }

        public void DispatchEvent(params object[] parameters)
        {
            // Observers must not add or remove observers from inside HandleEvent, because changing
            // a List during foreach throws.
            foreach (var eventObserver in eventObservers)
            {
                eventObserver?.HandleEvent(parameters);
            }
        }
    }
}
