// Stand-in for the coordination-model change library: one analytics event: a waypoint and its attributes.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.LightboxDB.Analytics.GA
{
    public class AnalyticsEvent
    {
        public AnalyticsEvent(string waypoint, IDictionary<string, string> attributes)
        {
            Waypoint = waypoint;
            Attributes = new Dictionary<string, string>(attributes ?? new Dictionary<string, string>());
        }

        public string Waypoint { get; }
        public IReadOnlyDictionary<string, string> Attributes { get; }

        public override string ToString() => $"{Waypoint}: {string.Join("; ", Attributes.Select(pair => pair.Key + "=" + pair.Value))}";
    }
}
