using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http;

namespace Tests
{
    /// <summary>
    /// The server behind the REST pipeline in the tests, in memory: GET /items/N answers "item N" with
    /// the ETag of the current version and Cache-Control no-cache, or 304 when the request names that ETag;
    /// any other path is 404.
    /// </summary>
    internal class RestTestServer : HttpMessageHandler
    {
        public int Calls;
        public string ETag = "\"v1\"";
        public int DelayMilliseconds;
        public bool Refuse;
        /// <summary>When set, every answer waits for it, so that calls overlap.</summary>
        public TaskCompletionSource<bool> Gate;
        public readonly List<HttpRequestMessage> Requests = new List<HttpRequestMessage>();

        public static RestClientContext Call(string path, HttpMethod method = null, IRestRequest request = null) => new RestClientContext
        {
            RequestContext = { HttpRequest = new HttpRequestMessage(method ?? HttpMethod.Get, "http://localhost" + path), Request = request },
        };

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Interlocked.Increment(ref Calls);
            lock (Requests)
            {
                Requests.Add(request);
            }
            await (Gate?.Task ?? Task.FromResult(true)).ConfigureAwait(false);
            await Task.Delay(DelayMilliseconds).ConfigureAwait(false);
            if (Refuse)
            {
                throw new HttpRequestException("The server refused the connection.");
            }
            var path = request.RequestUri.AbsolutePath;
            if (!path.StartsWith("/items/"))
            {
                return new HttpResponseMessage(HttpStatusCode.NotFound) { Headers = { CacheControl = new CacheControlHeaderValue { NoCache = true } } };
            }
            if (request.Headers.IfNoneMatch.Any(tag => tag.Tag == ETag))
            {
                return new HttpResponseMessage(HttpStatusCode.NotModified);
            }
            return new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent("item " + path.Substring("/items/".Length)),
                Headers = { ETag = new EntityTagHeaderValue(ETag), CacheControl = new CacheControlHeaderValue { NoCache = true } },
            };
        }
    }
}
