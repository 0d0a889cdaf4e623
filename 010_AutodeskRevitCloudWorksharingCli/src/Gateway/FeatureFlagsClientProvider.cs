using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using Autodesk.Http;
using Autodesk.Http.Pipeline;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Gateway.Client;
using Autodesk.Gateway.Client.Feature;
using Autodesk.Gateway.Client.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Autodesk.Revit.CloudWorksharing.Clients.Gateway
{
    /// <summary>
    /// Class that knows how to instatiate a feature flags client
    /// </summary>
    public class FeatureFlagsClientProvider : GatewayClientProvider<IFeatureFlagsClient, FeatureFlagsThreeLeggedOptions>
    {
        /// <summary>
        /// Class Constructor
        /// </summary>
        public FeatureFlagsClientProvider(ILogger logger, ICloudConfigurationProvider cloudConfigurationProvider, GatewayRequestHeadersProvider gatewayRequestHeadersProvider, Autodesk.Revit.CloudWorksharing.Shared.IProductInfoProvider productInfoProvider)
            : base(logger, cloudConfigurationProvider, gatewayRequestHeadersProvider, productInfoProvider)
        {
            // No implementation required at present.
        }

        /// <summary>
        /// Adds the feature flags client to the service collection
        /// </summary>
        /// <param name="sc"></param>
        protected override void AddClientToServiceCollection(Microsoft.Extensions.DependencyInjection.IServiceCollection sc)
        {
            // Only the registration differs. Headers, logging, retries and authorization come from
            // the base class.
            sc.AddOAuth2FeatureFlags();
        }
    }
}
