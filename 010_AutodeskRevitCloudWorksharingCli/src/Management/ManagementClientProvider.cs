using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.DependencyInjection;
using Autodesk.Http;
using Autodesk.Http.Pipeline;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Management.Client;
using Autodesk.Management.Client.Logging;
using Autodesk.Revit.CloudWorksharing.Clients.Shared;

namespace Autodesk.Revit.CloudWorksharing.Clients.Management
{
    /// <summary>
    /// Class that knows how to instatiate a management service client
    /// </summary>
    public class ManagementClientProvider : CloudWorksharingClientProviderBase<IManagementClient>
    {
        private readonly ILogger _logger;
        private readonly ICloudConfigurationProvider _cloudConfigurationProvider;
        private readonly Autodesk.Revit.CloudWorksharing.Shared.IProductInfoProvider _productInfoProvider;

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="cloudConfigurationProvider"></param>
        /// <param name="productInfoProvider"></param>
        public ManagementClientProvider(ILogger logger, ICloudConfigurationProvider cloudConfigurationProvider, Autodesk.Revit.CloudWorksharing.Shared.IProductInfoProvider productInfoProvider)
        {
            _logger = logger;
            _cloudConfigurationProvider = cloudConfigurationProvider;
            _productInfoProvider = productInfoProvider;
        }

        /// <summary>
        /// Returns the uri of the management service endpoint
        /// </summary>
        /// <returns></returns>
        protected override UriFragment GetHostUri(string region)
        {
            // Management uses its own service name, so it resolves a different endpoint from the
            // gateway clients.
            var serviceName = _cloudConfigurationProvider.ManagementServiceName;
            // Blocks the calling thread until the lookup finishes. A missing endpoint throws on
            // the next line.
            var svcEndpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(region, serviceName).Result;
            if (svcEndpoint == null) { throw new ArgumentNullException(serviceName + "'s endpoint"); }

            // Any path in the configured endpoint is ignored, because the request routes carry the
            // version themselves.
            return new UriFragment()
            {
                Host = svcEndpoint.Host,
                Port = svcEndpoint.Port,
                Path = null, // We do not need to specify a path on the URI.  All calls include the version name
                Scheme = svcEndpoint.Scheme
            };
        }

        /// <summary>
        /// Add the client specialized in the constructor.  Code is the same for each clients.
        /// </summary>
        protected override void AddClient(ServiceCollection sc, RestClientOptions restOptions)
        {
            // Modifiers already present on the options are kept, and the ones below are appended
            // after them.
            var pipelineModifiers = restOptions.PipelineModifiers ??= new List<Action<IRestClientPipeline, IServiceProvider>>();

            // Runs once for each pipeline built for this client.
            pipelineModifiers.Add((pipe, provider) =>
            {
                // Wait for the response on the calling thread instead of yielding per handler
                ((IRestRequestClientPipeline)pipe).Options.YieldPerHandler = false;
            });

            // Each AddHandlerFirst puts its handler at the front, so the last one added runs
            // first.
            pipelineModifiers.Add((pipe, provider)
                => pipe.AddHandlerFirst(new ManagementLoggingHandler(_logger))); // Logging requests
            // Management requests get no gateway tenant, consumer or session headers, only these
            // product headers.
            pipelineModifiers.Add((pipe, provider)
                => pipe.AddHandlerFirst(new RequestHeadersHandler(_productInfoProvider))); // Adds headers to requests
            pipelineModifiers.Add((pipe, provider)
                => pipe.AddHandlerFirst(new AutodeskHttpDetailedErrorHandler())); // Useful error messages
            // Added last, so it is the outermost handler and wraps everything added before it.
            pipelineModifiers.Add((pipe, provider)
                => pipe.AddHandlerFirst(new SynchronizationContextHandler()));

            // Circuit breaking is off, so failures are handled only by these three retries.
            sc.Configure<ManagementOptions>(options =>
            {
                options.RestClientOptions = restOptions;

                // Unless you have intimate knowledge of circuit breaker behavior do not change these
                options.CircuitBreaker = null;

                // Unless you have intimate knowledge of circuit breaker behavior do not change these
                options.Retries = 3;
                options.RetryAfter = true;
            });

            // Registration must come before the three-legged configuration on the next line.
            sc.AddOAuth2Management();// Adds the management client to the collection
            // Takes the request signer from the authorization settings in the options configured
            // above.
            sc.ConfigureOAuth2ThreeLeggedClient<IManagementClient, ManagementOptions>(options
                => options.RestClientOptions.Authorization.CustomSigner); // Configures three-legged authorization for the client
        }
    }
}
