// Stand-in for the maker's REST client library: what every service client does with a call. It builds a pipeline
// (the options' modifiers, then the signing of the request and the retries), sends the typed request as JSON to
// the service's address and reads the answer into the typed response.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http.Pipeline;
using Newtonsoft.Json;

namespace Autodesk.Http
{
    public abstract class RestServiceClient
    {
        private readonly RestServiceOptions m_options;
        private readonly IServiceProvider m_services;
        private readonly IRestRequestSigner m_signer;

        /// <param name="signer">The three-legged signer; null signs with the options' custom signer, if any.</param>
        protected RestServiceClient(RestServiceOptions options, IServiceProvider services, IRestRequestSigner signer = null)
        {
            m_options = options;
            m_services = services;
            var authorization = options.RestClientOptions?.Authorization;
            m_signer = signer ?? (authorization?.SignerType == RequestSignerType.Custom ? authorization.CustomSigner : null);
            var host = options.RestClientOptions.Host;
            var address = new UriBuilder(host.Scheme, host.Host, host.Port ?? -1, host.Path ?? string.Empty).Uri.AbsoluteUri;
            BaseAddress = new Uri(address.EndsWith("/") ? address : address + "/");
        }

        /// <summary>Stand-in plumbing: the service's address that the calls go to.</summary>
        public Uri BaseAddress { get; }

        protected async Task<TResponse> SendAsync<TResponse>(HttpMethod method, string path, IRestRequest request, object body, CancellationToken cancellationToken)
            where TResponse : IRestResponse
        {
            var pipeline = new RestClientPipeline();
            foreach (var modifier in m_options.RestClientOptions.PipelineModifiers ?? new List<Action<IRestClientPipeline, IServiceProvider>>())
            {
                modifier(pipeline, m_services);
            }
            pipeline.AddHandlerLast(new SigningHandler(m_signer));
            pipeline.AddHandlerLast(new RetryHandler(m_options.Retries, m_options.RetryAfter));
            var httpRequest = new HttpRequestMessage(method, new Uri(BaseAddress, path));
            if (body != null)
            {
                httpRequest.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            var context = new RestClientContext
            {
                RequestContext = { Request = request, HttpRequest = httpRequest },
                ResponseContext = { Marshaller = new JsonResponseMarshaller<TResponse>() },
                RuntimeContext = { CallingType = GetType() },
            };
            await pipeline.SendAsync(context, cancellationToken).ConfigureAwait(false);
            return (TResponse)context.ResponseContext.Response;
        }

        private class SigningHandler : RestClientPipelineDelegatingHandler
        {
            private readonly IRestRequestSigner m_signer;

            public SigningHandler(IRestRequestSigner signer) => m_signer = signer;

            public override async Task PreInvokeAsync(IRestClientContext context, CancellationToken cancellationToken)
            {
                if (m_signer == null)
                {
                    return;
                }
                var header = await m_signer.SignAsHeader(context, cancellationToken).ConfigureAwait(false);
                if (header.HasValue)
                {
                    context.RequestContext.HttpRequest.Headers.Authorization = header.Value;
                }
            }
        }

        /// <summary>Sends the call again while the server answers 429 or 5xx, up to the options' count.</summary>
        private class RetryHandler : RestClientPipelineDelegatingHandler
        {
            private readonly int m_retries;
            private readonly bool m_retryAfter;

            public RetryHandler(int retries, bool retryAfter)
            {
                m_retries = retries;
                m_retryAfter = retryAfter;
            }

            public override async Task InvokeAsync(IRestClientContext context, CancellationToken cancellationToken)
            {
                for (var attempt = 0; ; attempt++)
                {
                    await InnerHandler.InvokeAsync(context, cancellationToken).ConfigureAwait(false);
                    var response = context.ResponseContext.HttpResponse;
                    var status = (int)response.StatusCode;
                    if (attempt >= m_retries || (status != 429 && status < 500))
                    {
                        return;
                    }
                    var wait = m_retryAfter && response.Headers.RetryAfter?.Delta is TimeSpan delta ? delta : TimeSpan.FromMilliseconds(100 * (attempt + 1));
                    await Task.Delay(wait, cancellationToken).ConfigureAwait(false);
                }
            }
        }
    }
}
