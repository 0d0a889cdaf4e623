// Stand-in for the PubNub real-time messaging client (not served by the package registry here): setting the state a client shows on channels, built step by step.
using System.Collections.Generic;

namespace PubnubApi
{
    public class SetStateOperation
    {
        private readonly Pubnub m_pubnub;
        private string[] m_channels = new string[0];
        private Dictionary<string, object> m_state = new Dictionary<string, object>();

        internal SetStateOperation(Pubnub pubnub) { m_pubnub = pubnub; }

        public SetStateOperation Channels(string[] channels)
        {
            m_channels = channels;
            return this;
        }

        public SetStateOperation State(Dictionary<string, object> state)
        {
            m_state = state;
            return this;
        }

        public void Execute(PNSetStateResultExt callback) => m_pubnub.Network.SetState(m_pubnub, m_channels, m_state, callback.Callback);
    }
}
