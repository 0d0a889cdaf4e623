// Stand-in for the maker's API gateway client library: asks for the settings of the real-time messaging service.
using System.Collections.Generic;
using Autodesk.Http;

namespace Autodesk.Gateway.Client.Notification.Requests
{
    public class GetChannelConfigurationRequest : IRestRequest
    {
        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>();
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
    }
}
