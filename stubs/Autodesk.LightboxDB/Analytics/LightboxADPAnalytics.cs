// Stand-in for the coordination-model change library: its usage analytics. No analytics service is reached: each
// collected waypoint, with its attributes, goes to the analytics log at once.
using System.Collections.Generic;
using System.Linq;
using Autodesk.LightboxDB.Analytics.Logging;

namespace Autodesk.LightboxDB.Analytics
{
    public class LightboxADPAnalytics
    {
        public static LightboxADPAnalytics Instance { get; } = new LightboxADPAnalytics();

        public void CollectADPData(string waypoint, Dictionary<string, string> attributes, bool send)
        {
            var pairs = (attributes ?? new Dictionary<string, string>()).Select(pair => pair.Key + "=" + pair.Value);
            AnalyticsLogger.Log($"{waypoint}: {string.Join("; ", pairs)}");
        }
    }
}
