// Stand-in for the cloud management service's REST client library: where a project lives in another service (its id there, and keys such as the hub id).
using System.Collections.Generic;

namespace Autodesk.Management.Client.Entities.Projects
{
    public class ExternalService
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public IDictionary<string, object> Data { get; set; }
    }
}
