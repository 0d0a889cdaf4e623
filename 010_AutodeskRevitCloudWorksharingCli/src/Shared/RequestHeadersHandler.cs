/*
 * Pipeline handler that, before each request, sets the User-Agent, correlation id, request id,
 * user id and ID token headers. It overrides only PreInvokeAsync, so responses are left untouched.
 */
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Http;
using Autodesk.Http.Pipeline;
using System;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Revit.DB.Collaborate;

namespace Autodesk.Revit.CloudWorksharing.Clients.Shared
{
    /// <summary>
    /// Applies standard headers to REST requests
    /// </summary>
    public class RequestHeadersHandler : RestClientPipelineDelegatingHandler
    {
        private const string IdTokenHeader = "x-ads-id-token";
        private readonly IProductInfoProvider _productInfoProvider;
        
        public RequestHeadersHandler(IProductInfoProvider productInfoProvider)
        {
            _productInfoProvider = productInfoProvider;
        }

        /// <summary>
        /// Sets up a set of headers to pass up to the C4R service
        /// </summary>
        public override Task PreInvokeAsync(IRestClientContext context, CancellationToken cancellationToken)
        {            
            context.RequestContext.Request.Headers[HeaderNames.UserAgent] = _productInfoProvider.GetUserAgent();

            // A correlation id already on the request is kept; only a request without one gets a
            // new GUID.
            if (!context.RequestContext.Request.Headers.ContainsKey(HeaderNames.XAdsCorrelationId))
            {
                context.RequestContext.Request.Headers.Add(HeaderNames.XAdsCorrelationId, Guid.NewGuid().ToString());
            }

            // Unlike the correlation id, the request id is overwritten with a fresh GUID every
            // time this runs.
            context.RequestContext.Request.Headers[HeaderNames.XAdsRequestId] = Guid.NewGuid().ToString();
            // The user id and ID token are read from the sign-in session on every request rather
            // than cached.
            context.RequestContext.Request.Headers[HeaderNames.XAdsContextUser] = ManageSSO.getLoginUserId();
            context.RequestContext.Request.Headers[IdTokenHeader] = ManageSSO.getIdToken();

            return Task.CompletedTask;
        }
    }
}
