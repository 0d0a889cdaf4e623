/*
 * Pairs an HTTP method with a Cache-Control value; the defaults are GET and an empty header value.
 */
using System.Net.Http;
using System.Net.Http.Headers;

namespace Autodesk.Http.Caching
{
    public class CacheControlHeaderPolicy
    {
        public HttpMethod Method { get; set; } = HttpMethod.Get;
        public CacheControlHeaderValue CacheControl { get; set; } = new CacheControlHeaderValue();
    }
}
