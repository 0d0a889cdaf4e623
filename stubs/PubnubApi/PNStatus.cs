// Stand-in for the PubNub real-time messaging client (not served by the package registry here): the status of an operation on some channels.
using System.Collections.Generic;

namespace PubnubApi
{
    public class PNStatus
    {
        public PNOperationType Operation { get; set; }
        public PNStatusCategory Category { get; set; }
        public bool Error { get; set; }
        public PNErrorData ErrorData { get; set; }
        public List<string> AffectedChannels { get; set; } = new List<string>();
    }
}
