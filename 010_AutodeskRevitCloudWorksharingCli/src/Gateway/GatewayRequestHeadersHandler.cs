/*
 * Adds the gateway's common identification headers to each outgoing request before it is sent. The
 * tenant, consumer and session values come from the shared GatewayRequestHeadersProvider, and only
 * the client name differs per handler.
 */
using Autodesk.Http;
using Autodesk.Http.Pipeline;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Revit.CloudWorksharing.Clients.Gateway
{
    /// <summary>
    /// Class that adds common request headers for gateway calls
    /// </summary>
    public class GatewayRequestHeadersHandler : RestClientPipelineDelegatingHandler
    {
        /// <summary>
        /// Appended after the consumer in the consumer-source header. For example, consumer "REVIT"
        /// and client name "IAnalyticsClient" give "REVIT, IAnalyticsClient".
        /// </summary>
        private readonly string _clientName;
        private readonly GatewayRequestHeadersProvider _gatewayRequestHeadersProvider;

        /// <summary>
        /// Class Constructor
        /// </summary>
        public GatewayRequestHeadersHandler(string clientName, GatewayRequestHeadersProvider gatewayRequestHeadersProvider)
        {
            _clientName = clientName;
            _gatewayRequestHeadersProvider = gatewayRequestHeadersProvider;
        }

        /// <inheritdoc />
        public override Task PreInvokeAsync(IRestClientContext context, CancellationToken cancellationToken)
        {
            context.RequestContext.Request.Headers[HeaderNames.XAdsContextTenant] = _gatewayRequestHeadersProvider.Tenant;
            context.RequestContext.Request.Headers[HeaderNames.XAdsConsumerSource] = $"{_gatewayRequestHeadersProvider.Consumer}, {_clientName}";
            // The session key is created once when the headers provider is constructed, so every
            // request through that provider carries the same value.
            context.RequestContext.Request.Headers[HeaderNames.XAdsContextSession] = _gatewayRequestHeadersProvider.SessionKey.ToString();

            // Only headers are changed, with no asynchronous work, so a completed task is
            // returned.
            return Task.CompletedTask;
        }
    }
}
