// Stand-in for the cloud management service's REST client library: what every request carries (its headers).
using System.Collections.Generic;

namespace Autodesk.Management.Client
{
    public abstract class ManagementRequest : Autodesk.Http.IRestRequest
    {
        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>();
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
    }
}
