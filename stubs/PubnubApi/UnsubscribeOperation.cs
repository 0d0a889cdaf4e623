// Stand-in for the PubNub real-time messaging client (not served by the package registry here): leaving channels, built step by step.
namespace PubnubApi
{
    public class UnsubscribeOperation<T>
    {
        private readonly Pubnub m_pubnub;
        private string[] m_channels = new string[0];

        internal UnsubscribeOperation(Pubnub pubnub) { m_pubnub = pubnub; }

        public UnsubscribeOperation<T> Channels(string[] channels)
        {
            m_channels = channels;
            return this;
        }

        public void Execute() => m_pubnub.Network.Unsubscribe(m_pubnub, m_channels);
    }
}
