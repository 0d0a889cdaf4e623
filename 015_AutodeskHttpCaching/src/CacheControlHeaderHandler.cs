/*
 * Stamps a Cache-Control header onto successful responses after the rest of the pipeline has run,
 * taking the value from the injected generator.
 */
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Extensions;
using Autodesk.Http.Pipeline;

namespace Autodesk.Http.Caching
{
    public class CacheControlHeaderHandler : RestClientPipelineDelegatingHandler
    {
        private readonly ICacheControlHeaderGenerator _policyGenerator;

        public CacheControlHeaderHandler(ICacheControlHeaderGenerator generator)
        {
            Check.IsNotNull(generator, nameof(ICacheControlHeaderGenerator));
            _policyGenerator = generator;
        }

        /// <summary>
        /// Runs on the way back out. A missing or non-2xx response is left untouched, and a null
        /// from the generator keeps whatever Cache-Control header the response already had.
        /// </summary>
        public override Task PostInvokeAsync(IRestClientContext context, CancellationToken cancellationToken)
        {
            if (context.ResponseContext.HttpResponse == null || !context.ResponseContext.HttpResponse.IsSuccessStatusCode)
            {
                return Task.CompletedTask;
            }

            CacheControlHeaderValue cacheControl = _policyGenerator.GenerateHeader(context);
            if (cacheControl != null)
            {
                context.ResponseContext.HttpResponse.Headers.CacheControl = cacheControl;
            }

            return Task.CompletedTask;
        }
    }
}
