// Stand-in for the model server's data storage library: the request that stores one data file under a key, with the storage's settings and credentials.
using System.Collections.Generic;

namespace Autodesk.RevitServer.Storage
{
    public class PutDataRequest : IPutDataRequest
    {
        public string Key { get; set; }

        public string ContentType { get; set; }

        public IDictionary<string, object> Metadata { get; } = new Dictionary<string, object>();
    }
}
