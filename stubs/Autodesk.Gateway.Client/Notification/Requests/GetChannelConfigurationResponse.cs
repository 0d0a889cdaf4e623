// Stand-in for the maker's API gateway client library: the settings of the real-time messaging service that the channels are on.
using Autodesk.Http;

namespace Autodesk.Gateway.Client.Notification.Requests
{
    public class GetChannelConfigurationResponse : RestResponse
    {
        public string SubscribeKey { get; set; }
        public string CipherKey { get; set; }
        public int HeartbeatInterval { get; set; }
        public int PresenceTimeout { get; set; }
    }
}
