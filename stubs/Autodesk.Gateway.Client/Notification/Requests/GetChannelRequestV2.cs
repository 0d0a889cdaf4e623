// Stand-in for the maker's API gateway client library: which cloud model's channel to get.
using System;
using System.Collections.Generic;
using Autodesk.Http;

namespace Autodesk.Gateway.Client.Notification.Requests
{
    public class GetChannelRequestV2 : IRestRequest
    {
        public GetChannelRequestV2(Guid projectGuid, Guid modelGuid)
        {
            ProjectGuid = projectGuid;
            ModelGuid = modelGuid;
        }

        public Guid ProjectGuid { get; }
        public Guid ModelGuid { get; }
        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>();
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
    }
}
