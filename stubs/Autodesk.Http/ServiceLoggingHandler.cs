// Stand-in for the maker's REST client library: what the service client libraries' logging handlers share; each
// call is logged with its method, address and answer, or its failure.
using System;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http.Pipeline;
using Microsoft.Extensions.Logging;

namespace Autodesk.Http
{
    public abstract class ServiceLoggingHandler : RestClientPipelineDelegatingHandler
    {
        private readonly ILogger m_logger;

        protected ServiceLoggingHandler(ILogger logger)
        {
            m_logger = logger;
        }

        public override async Task InvokeAsync(IRestClientContext context, CancellationToken cancellationToken)
        {
            var request = context.RequestContext.HttpRequest;
            try
            {
                await base.InvokeAsync(context, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                m_logger.LogError(e, "{Method} {Uri} failed: {Message}", request.Method, request.RequestUri, e.Message);
                throw;
            }
            m_logger.LogInformation("{Method} {Uri} answered {Status}", request.Method, request.RequestUri, (int)context.ResponseContext.HttpResponse.StatusCode);
        }
    }
}
