// Stand-in for the PubNub real-time messaging client (not served by the package registry here): what to call with who is present.
using System;

namespace PubnubApi
{
    public class PNHereNowResultEx
    {
        public PNHereNowResultEx(Action<PNHereNowResult, PNStatus> callback) { Callback = callback; }

        internal Action<PNHereNowResult, PNStatus> Callback { get; }
    }
}
