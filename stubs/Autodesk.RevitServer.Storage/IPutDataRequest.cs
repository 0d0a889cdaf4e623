// Stand-in for the model server's data storage library: the request that stores one data file under a key.
using System.Collections.Generic;

namespace Autodesk.RevitServer.Storage
{
    public interface IPutDataRequest
    {
        string Key { get; set; }

        string ContentType { get; set; }

        IDictionary<string, object> Metadata { get; }
    }
}
