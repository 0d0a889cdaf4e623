using System.Collections.Generic;
using System.Linq;
using Autodesk.SteelConnectionsDB.Utils;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// The steel add-in's analytics events: each event is kept with its properties and written to
    /// the journal, where the host's analytics read it.
    /// </summary>
    internal class SteelADPAnalytics
    {
        public static SteelADPAnalytics Instance { get; } = new SteelADPAnalytics();

        /// <summary>The events collected in the session, in order, each with its properties.</summary>
        internal List<KeyValuePair<string, Dictionary<string, string>>> Events { get; } = new List<KeyValuePair<string, Dictionary<string, string>>>();

        public void CollectData(string eventName, Dictionary<string, string> properties) => CollectData(eventName, properties, true);

        /// <summary>Keeps the event; journals it at once unless told to wait.</summary>
        public void CollectData(string eventName, Dictionary<string, string> properties, bool sendNow)
        {
            var copy = new Dictionary<string, string>(properties ?? new Dictionary<string, string>());
            Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, copy));
            if (sendNow)
                ApplicationUtilities.WriteJournalComment("Analytics " + eventName + ": " + string.Join("; ", copy.Select(p => p.Key + "=" + p.Value)));
        }
    }
}
