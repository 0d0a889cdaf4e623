// Stand-in for the PubNub real-time messaging client (not served by the package registry here): who is present on the channels asked about.
using System.Collections.Generic;

namespace PubnubApi
{
    public class PNHereNowResult
    {
        public Dictionary<string, PNHereNowChannelData> Channels { get; set; } = new Dictionary<string, PNHereNowChannelData>();
    }
}
