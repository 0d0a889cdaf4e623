// Stand-in for the PubNub real-time messaging client (not served by the package registry here): who is present on one channel.
using System.Collections.Generic;

namespace PubnubApi
{
    public class PNHereNowChannelData
    {
        public List<PNHereNowOccupantData> Occupants { get; set; } = new List<PNHereNowOccupantData>();
    }
}
