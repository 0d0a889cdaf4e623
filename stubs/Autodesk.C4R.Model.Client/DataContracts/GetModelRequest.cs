// Stand-in for the cloud model service client: asks for one model of a project; each request gets a new correlation id.
using System;
using System.Collections.Generic;

namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class GetModelRequest : Autodesk.Http.IRestRequest
    {
        public Guid ProjectId { get; set; }
        public Guid ModelId { get; set; }
        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string> { ["x-ads-correlation-id"] = Guid.NewGuid().ToString() };
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
    }
}
