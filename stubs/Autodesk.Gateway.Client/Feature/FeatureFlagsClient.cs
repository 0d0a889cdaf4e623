// Stand-in for the maker's API gateway client library: the feature flags client, signed for the signed-in user.
using System;
using Autodesk.Http;
using Microsoft.Extensions.Options;

namespace Autodesk.Gateway.Client.Feature
{
    public class FeatureFlagsClient : RestServiceClient, IFeatureFlagsClient
    {
        public FeatureFlagsClient(IOptions<FeatureFlagsThreeLeggedOptions> options, IServiceProvider services, ThreeLeggedAuthorization<IFeatureFlagsClient> authorization)
            : base(options.Value, services, authorization.Signer)
        {
        }
    }
}
