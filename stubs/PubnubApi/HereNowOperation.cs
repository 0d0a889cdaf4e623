// Stand-in for the PubNub real-time messaging client (not served by the package registry here): asking who is present on channels, built step by step.
namespace PubnubApi
{
    public class HereNowOperation
    {
        private readonly Pubnub m_pubnub;
        private string[] m_channels = new string[0];
        private bool m_includeUuids = true;
        private bool m_includeState;

        internal HereNowOperation(Pubnub pubnub) { m_pubnub = pubnub; }

        public HereNowOperation Channels(string[] channels)
        {
            m_channels = channels;
            return this;
        }

        public HereNowOperation IncludeUUIDs(bool includeUuids)
        {
            m_includeUuids = includeUuids;
            return this;
        }

        public HereNowOperation IncludeState(bool includeState)
        {
            m_includeState = includeState;
            return this;
        }

        public void Execute(PNHereNowResultEx callback) => m_pubnub.Network.HereNow(m_pubnub, m_channels, m_includeUuids, m_includeState, callback.Callback);
    }
}
