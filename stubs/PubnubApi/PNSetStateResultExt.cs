// Stand-in for the PubNub real-time messaging client (not served by the package registry here): what to call when a state is set.
using System;

namespace PubnubApi
{
    public class PNSetStateResultExt
    {
        public PNSetStateResultExt(Action<PNSetStateResult, PNStatus> callback) { Callback = callback; }

        internal Action<PNSetStateResult, PNStatus> Callback { get; }
    }
}
