// Stand-in for the cloud gateway's REST client library: what every request carries (its headers, with a new correlation id).
using System;
using System.Collections.Generic;
using Autodesk.Http;

namespace Autodesk.Gateway.Client
{
    public abstract class GatewayRequest : IRestRequest
    {
        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string> { [HeaderNames.XAdsCorrelationId] = Guid.NewGuid().ToString() };
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
    }
}
