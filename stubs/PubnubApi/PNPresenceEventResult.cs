// Stand-in for the PubNub real-time messaging client (not served by the package registry here): someone joined or left a channel, timed out, or changed the state they show on it.
using System.Collections.Generic;

namespace PubnubApi
{
    public class PNPresenceEventResult
    {
        /// <summary>join, leave, timeout or state-change.</summary>
        public string Event { get; set; }
        public string Uuid { get; set; }
        public string Channel { get; set; }
        /// <summary>The state shown on the channel, for a state change; null otherwise.</summary>
        public Dictionary<string, object> State { get; set; }
    }
}
