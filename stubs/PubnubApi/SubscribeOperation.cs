// Stand-in for the PubNub real-time messaging client (not served by the package registry here): a subscription to channels, built step by step.
namespace PubnubApi
{
    public class SubscribeOperation<T>
    {
        private readonly Pubnub m_pubnub;
        private string[] m_channels = new string[0];
        private bool m_withPresence;

        internal SubscribeOperation(Pubnub pubnub) { m_pubnub = pubnub; }

        public SubscribeOperation<T> Channels(string[] channels)
        {
            m_channels = channels;
            return this;
        }

        public SubscribeOperation<T> WithPresence()
        {
            m_withPresence = true;
            return this;
        }

        public void Execute() => m_pubnub.Network.Subscribe(m_pubnub, m_channels, m_withPresence);
    }
}
