// Stand-in for the maker's API gateway client library: the settings of the real-time messaging service that the channels are on.
namespace Autodesk.Gateway.Client.Notification.Requests
{
    public class GetChannelConfigurationResponse
    {
        public string SubscribeKey { get; set; }
        public string CipherKey { get; set; }
        public int HeartbeatInterval { get; set; }
        public int PresenceTimeout { get; set; }
    }
}
