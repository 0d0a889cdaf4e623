// Stand-in for the coordination-model change library: its usage analytics. No analytics service is reached: each
// collected waypoint, with its attributes, goes to the analytics log at once.
using System.Collections.Generic;
using Autodesk.LightboxDB.Analytics.GA;
using Autodesk.LightboxDB.Analytics.Logging;

namespace Autodesk.LightboxDB.Analytics
{
    public class LightboxADPAnalytics
    {
        public static LightboxADPAnalytics Instance { get; } = new LightboxADPAnalytics();

        public void CollectADPData(string waypoint, Dictionary<string, string> attributes, bool send)
        {
            AnalyticsLogger.Log(new AnalyticsEvent(waypoint, attributes));
        }
    }
}
