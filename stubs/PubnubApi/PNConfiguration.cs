// Stand-in for the PubNub real-time messaging client (not served by the package registry here): a client's settings. Origin names the service (a setting points it at this machine); clients of one
// origin and subscribe key share channels.
namespace PubnubApi
{
    public class PNConfiguration
    {
        public PNConfiguration(UserId userId) { UserId = userId; }

        public UserId UserId { get; }
        public string Origin { get; set; } = "localhost";
        public string SubscribeKey { get; set; } = string.Empty;
        public string CipherKey { get; set; } = string.Empty;
        public bool Secure { get; set; }
        public PNReconnectionPolicy ReconnectionPolicy { get; set; }
        public int PresenceTimeout { get; set; } = 300;

        public PNConfiguration SetPresenceTimeoutWithCustomInterval(int timeout, int interval)
        {
            PresenceTimeout = timeout;
            return this;
        }
    }
}
