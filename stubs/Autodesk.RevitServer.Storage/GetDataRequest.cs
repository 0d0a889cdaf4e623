// Stand-in for the model server's data storage library: the request for one data file: its signed address and the storage's settings.
using System;
using System.Collections.Generic;

namespace Autodesk.RevitServer.Storage
{
    public class GetDataRequest
    {
        public Uri Uri { get; set; }

        public IDictionary<string, object> Metadata { get; } = new Dictionary<string, object>();
    }
}
