// Stand-in for the maker's API gateway client library: a cloud model's channel, as the service answered.
using Autodesk.Http;

namespace Autodesk.Gateway.Client.Notification.Requests
{
    public class GetChannelResponseV2 : RestResponse
    {
        public string ChannelId { get; set; }
    }
}
