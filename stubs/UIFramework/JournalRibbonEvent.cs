// Stand-in for the host's UI framework: the handlers that replay an add-in's journaled ribbon events, by the event's name.
using System.Collections.Generic;
using System.Linq;

namespace UIFramework
{
    public static class JournalRibbonEvent
    {
        public delegate void EventPlayBackHandler(string journalText);

        private static readonly Dictionary<string, EventPlayBackHandler> s_handlers = new Dictionary<string, EventPlayBackHandler>();

        public static void registerPlayBackHandler(string eventName, EventPlayBackHandler handler) => s_handlers[eventName] = handler;

        /// <summary>Stand-in plumbing: a journal playback hands a ribbon event's text to the handler of the event it starts with; false when none.</summary>
        public static bool PlayBack(string journalText)
        {
            var handler = s_handlers.FirstOrDefault(h => journalText.StartsWith(h.Key)).Value;
            handler?.Invoke(journalText);
            return handler != null;
        }
    }
}
