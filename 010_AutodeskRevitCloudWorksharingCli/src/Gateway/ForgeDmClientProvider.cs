using Microsoft.Extensions.Logging;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Gateway.Client;
using Autodesk.Gateway.Client.Forge;
using Autodesk.Gateway.Client.Logging;
using Microsoft.Extensions.DependencyInjection;

namespace Autodesk.Revit.CloudWorksharing.Clients.Gateway
{
    /// <summary>
    /// Class that knows how to instatiate a Forge data management client
    /// </summary>
    public class ForgeDmClientProvider : GatewayClientProvider<IForgeDmClient, ForgeDmThreeLeggedOptions>
    {
        /// <summary>
        /// Class Constructor
        /// </summary>
        public ForgeDmClientProvider(ILogger logger, ICloudConfigurationProvider cloudConfigurationProvider,
            GatewayRequestHeadersProvider gatewayRequestHeadersProvider, Autodesk.Revit.CloudWorksharing.Shared.IProductInfoProvider productInfoProvider)
            : base(logger, cloudConfigurationProvider, gatewayRequestHeadersProvider, productInfoProvider)
        {
            // No implementation required at present.
        }

        /// <summary>
        /// Adds the Forge data management client factory to the service collection
        /// </summary>
        /// <param name="sc"></param>
        protected override void AddClientToServiceCollection(Microsoft.Extensions.DependencyInjection.IServiceCollection sc)
        {
            // Registers a factory rather than a single client. The base class still applies the
            // shared pipeline and three-legged authorization.
            sc.AddOAuth2ClientFactory<IForgeDmClient,ForgeDmClientFactory>();
        }
    }
}
