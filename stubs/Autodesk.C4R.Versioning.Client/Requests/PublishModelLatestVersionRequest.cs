// Stand-in for the cloud model versioning service's REST client library: asks to publish a model's latest version with its links.
using System;

namespace Autodesk.C4R.Versioning.Client.Requests
{
    public class PublishModelLatestVersionRequest : Autodesk.Http.IRestRequest
    {
        public System.Collections.Generic.IDictionary<string, string> Headers { get; } = new System.Collections.Generic.Dictionary<string, string>();
        public System.Collections.Generic.IDictionary<string, object> Properties { get; } = new System.Collections.Generic.Dictionary<string, object>();
        public Guid ProjectId { get; set; }
        public Guid ModelId { get; set; }
        public string RequestId { get; set; }
        public bool DryRunOnly { get; set; }
    }
}
