// Stand-in for the cloud model service client: what every request about one cloud model carries.
using System;
using System.Collections.Generic;

namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class ModelRequest : Autodesk.Http.IRestRequest
    {
        public Guid ProjectGuid { get; set; }
        public Guid ModelGuid { get; set; }
        /// <summary>HTTP headers sent with the request.</summary>
        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>();
        /// <summary>Values that travel with the request to the client's handlers, never to the server.</summary>
        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
    }
}
