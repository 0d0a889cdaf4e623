// Stand-in for the cloud model versioning service's REST client library: asks how a publish job stands.
using System;

namespace Autodesk.C4R.Versioning.Client.Requests
{
    public class GetJobStatusRequest : Autodesk.Http.IRestRequest
    {
        public System.Collections.Generic.IDictionary<string, string> Headers { get; } = new System.Collections.Generic.Dictionary<string, string>();
        public System.Collections.Generic.IDictionary<string, object> Properties { get; } = new System.Collections.Generic.Dictionary<string, object>();
        public Guid ProjectId { get; set; }
        public Guid ModelId { get; set; }
        public Guid JobId { get; set; }
        public string RequestId { get; set; }
    }
}
