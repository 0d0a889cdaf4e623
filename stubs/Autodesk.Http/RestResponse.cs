// Stand-in for the maker's REST client library: a service's response, with its HTTP status.
using System.Net;

namespace Autodesk.Http
{
    public class RestResponse : IRestResponse
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;

        public bool IsSuccessStatusCode => (int)StatusCode >= 200 && (int)StatusCode <= 299;

        /// <summary>The body as text, as the plainest marshaller reads it.</summary>
        public string Content { get; set; }
    }
}
