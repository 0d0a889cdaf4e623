// Stand-in for the host's API: the host's usage-data (ADP) record of the cloud configuration download; it keeps what it is given.
using System.Collections.Generic;

namespace Autodesk.Revit
{
    public static class RevitCloudConfigADPInfo
    {
        /// <summary>Stand-in plumbing: each status and address recorded, in order.</summary>
        public static List<(string Status, string Uri)> Records { get; } = new List<(string, string)>();

        public static void OutputAdp(string status, string uri)
        {
            lock (Records)
            {
                Records.Add((status, uri));
            }
        }
    }
}
