// Stand-in for the PubNub real-time messaging client (not served by the package registry here): the listener of a client: its messages, presence events and statuses.
using System;

namespace PubnubApi
{
    public class SubscribeCallbackExt
    {
        public SubscribeCallbackExt(Action<Pubnub, PNMessageResult<object>> message, Action<Pubnub, PNPresenceEventResult> presence, Action<Pubnub, PNStatus> status)
        {
            Message = message;
            Presence = presence;
            Status = status;
        }

        internal Action<Pubnub, PNMessageResult<object>> Message { get; }
        internal Action<Pubnub, PNPresenceEventResult> Presence { get; }
        internal Action<Pubnub, PNStatus> Status { get; }
    }
}
