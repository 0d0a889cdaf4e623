// Stand-in for the maker's API gateway client library: the analytics client, signed for the signed-in user.
using System;
using Autodesk.Http;
using Microsoft.Extensions.Options;

namespace Autodesk.Gateway.Client.Analytics
{
    public class AnalyticsClient : RestServiceClient, IAnalyticsClient
    {
        public AnalyticsClient(IOptions<AnalyticsThreeLeggedOptions> options, IServiceProvider services, ThreeLeggedAuthorization<IAnalyticsClient> authorization)
            : base(options.Value, services, authorization.Signer)
        {
        }
    }
}
