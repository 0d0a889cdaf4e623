// Stand-in for the maker's REST client library: the handler pipeline of a client. The handlers run in order,
// and the last step sends the HTTP request and marshals the response.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Http.Pipeline
{
    public class RestClientPipeline : IRestRequestClientPipeline
    {
        private readonly List<RestClientPipelineDelegatingHandler> m_handlers = new List<RestClientPipelineDelegatingHandler>();
        private readonly HttpClient m_client;

        /// <param name="transport">Sends the HTTP requests; the default sends them over the network.</param>
        public RestClientPipeline(HttpMessageHandler transport = null)
        {
            m_client = new HttpClient(transport ?? new HttpClientHandler());
        }

        public RestClientPipelineOptions Options { get; } = new RestClientPipelineOptions();

        public void AddHandlerFirst(RestClientPipelineDelegatingHandler handler) => m_handlers.Insert(0, handler);

        public void AddHandlerLast(RestClientPipelineDelegatingHandler handler) => m_handlers.Add(handler);

        /// <summary>Stand-in plumbing: runs one call through the handlers.</summary>
        public async Task<IRestClientContext> SendAsync(IRestClientContext context, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (Options.YieldPerHandler)
            {
                await Task.Yield();
            }
            RestClientPipelineDelegatingHandler next = new SendHandler(m_client);
            for (var i = m_handlers.Count - 1; i >= 0; i--)
            {
                m_handlers[i].InnerHandler = next;
                next = m_handlers[i];
            }
            await next.InvokeAsync(context, cancellationToken).ConfigureAwait(false);
            return context;
        }

        private class SendHandler : RestClientPipelineDelegatingHandler
        {
            private readonly HttpClient m_client;

            public SendHandler(HttpClient client) => m_client = client;

            public override async Task InvokeAsync(IRestClientContext context, CancellationToken cancellationToken)
            {
                var response = context.ResponseContext;
                response.HttpResponse = await m_client.SendAsync(CopyRequest(context.RequestContext.HttpRequest, context.RequestContext.Request), cancellationToken).ConfigureAwait(false);
                response.Response = response.Marshaller == null ? null
                    : await response.Marshaller.MarshalAsync(context, response.HttpResponse, cancellationToken).ConfigureAwait(false);
            }

            // A request message can be sent once only; a handler that retries the call sends it again.
            // The typed request's headers go with it.
            private static HttpRequestMessage CopyRequest(HttpRequestMessage request, IRestRequest typedRequest)
            {
                var copy = new HttpRequestMessage(request.Method, request.RequestUri) { Content = request.Content };
                foreach (var header in request.Headers)
                {
                    copy.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                foreach (var header in typedRequest?.Headers ?? new Dictionary<string, string>())
                {
                    copy.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                return copy;
            }
        }
    }
}
