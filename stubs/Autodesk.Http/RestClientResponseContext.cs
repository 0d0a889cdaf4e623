// Stand-in for the maker's REST client library: the response side of a call, its HTTP message and the typed response.
using System.Net.Http;

namespace Autodesk.Http
{
    public class RestClientResponseContext
    {
        public HttpResponseMessage HttpResponse { get; set; }
        /// <summary>The typed response that the marshaller made of the HTTP response.</summary>
        public IRestResponse Response { get; set; }
        public IMarshaller<HttpResponseMessage, IRestResponse> Marshaller { get; set; } = new StringResponseMarshaller();
    }
}
