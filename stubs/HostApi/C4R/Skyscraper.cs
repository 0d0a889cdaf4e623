// Stand-in for the host's API: the host's cloud collaboration session: the gateway client an add-in registers for it,
// and the analytics data it gathers for the next analytics request.
using System.Collections.Generic;

namespace Autodesk.Revit.C4R
{
    public static class Skyscraper
    {
        /// <summary>Stand-in plumbing: the registered client, or null.</summary>
        public static object Client { get; private set; }

        /// <summary>Stand-in plumbing: the analytics data gathered since it was last cleared.</summary>
        public static IDictionary<string, string> AnalyticsData { get; } = new Dictionary<string, string>();

        public static void RegisterClient(object client) => Client = client;

        public static void UnregisterClient() => Client = null;

        public static void AddAnalyticsData(string key, string value) => AnalyticsData[key] = value;

        public static void ClearAnalyticsData() => AnalyticsData.Clear();

        public static void AddAnalyticsData(SkyscraperFacetConstants key, string value) => AddAnalyticsData(key.ToString(), value);

        /// <summary>Stand-in plumbing: the analytics requests sent, each the data gathered for it.</summary>
        public static IList<IDictionary<string, string>> AnalyticsRequests { get; } = new List<IDictionary<string, string>>();

        /// <summary>Sends the data gathered so far as one analytics request; it is cleared unless told to keep it.</summary>
        public static void LogAnalyticsRequest(bool clearData = true)
        {
            AnalyticsRequests.Add(new Dictionary<string, string>(AnalyticsData));
            if (clearData)
                ClearAnalyticsData();
        }
    }
}
