// Stand-in for the maker's REST client library: a typed request, with the headers it sends and the values its handlers read.
using System.Collections.Generic;

namespace Autodesk.Http
{
    public interface IRestRequest
    {
        /// <summary>HTTP headers sent with the request.</summary>
        IDictionary<string, string> Headers { get; }

        /// <summary>Values that travel with the request to the client's handlers, never to the server.</summary>
        IDictionary<string, object> Properties { get; }
    }
}
