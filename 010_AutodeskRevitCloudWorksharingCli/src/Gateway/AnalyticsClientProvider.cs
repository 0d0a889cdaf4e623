using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using Autodesk.Http;
using Autodesk.Http.Pipeline;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Gateway.Client;
using Autodesk.Gateway.Client.Analytics;
using Autodesk.Gateway.Client.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Autodesk.Revit.CloudWorksharing.Clients.Gateway
{
    /// <summary>
    /// Class that knows how to instatiate an analytics client
    /// </summary>
    public class AnalyticsClientProvider : GatewayClientProvider<IAnalyticsClient, AnalyticsThreeLeggedOptions>
    {
        /// <summary>
        /// Class Constructor
        /// </summary>
        public AnalyticsClientProvider(ILogger logger, ICloudConfigurationProvider cloudConfigurationProvider, GatewayRequestHeadersProvider gatewayRequestHeadersProvider, Autodesk.Revit.CloudWorksharing.Shared.IProductInfoProvider productInfoProvider)
            : base(logger, cloudConfigurationProvider, gatewayRequestHeadersProvider, productInfoProvider)
        {
            // No implementation required at present.
        }

        /// <summary>
        /// Adds the analytics client to the service collection
        /// </summary>
        /// <param name="sc"></param>
        protected override void AddClientToServiceCollection(Microsoft.Extensions.DependencyInjection.IServiceCollection sc)
        {
            // Registers the analytics client. The base class supplies the pipeline, options and
            // three-legged authorization.
            sc.AddOAuth2Analytics();
        }
    }
}
