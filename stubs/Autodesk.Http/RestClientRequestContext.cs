// Stand-in for the maker's REST client library: the request side of a call, the typed request and its HTTP message.
using System.Net.Http;

namespace Autodesk.Http
{
    public class RestClientRequestContext
    {
        /// <summary>The typed request the client was asked to send.</summary>
        public IRestRequest Request { get; set; }
        public HttpRequestMessage HttpRequest { get; set; }
    }
}
