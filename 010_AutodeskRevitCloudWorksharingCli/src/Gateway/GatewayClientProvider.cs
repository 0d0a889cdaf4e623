using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Authentication;
using Autodesk.Http;
using Autodesk.Http.CircuitBreaker;
using Autodesk.Http.Pipeline;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.CloudWorksharing.Clients.Shared;
using Autodesk.Gateway.Client;
using Autodesk.Gateway.Client.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Autodesk.Gateway.Client.Shared;

namespace Autodesk.Revit.CloudWorksharing.Clients.Gateway
{
    /// <summary>
    /// Class that knows how to instantiate a particular Gateway client
    /// </summary>
    public abstract class GatewayClientProvider<T, Y> : CloudWorksharingClientProviderBase<T>
        where T : class
        where Y : ThreeLeggedOptions, new()
    {
        /// <summary>
        /// Passed to each GatewayLoggingHandler this provider creates.
        /// </summary>
        private readonly ILogger _logger;
        private readonly ICloudConfigurationProvider _cloudConfigurationProvider;
        private readonly GatewayRequestHeadersProvider _gatewayRequestHeadersProvider;
        private readonly Autodesk.Revit.CloudWorksharing.Shared.IProductInfoProvider _productInfoProvider;

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="cloudConfigurationProvider"></param>
        /// <param name="gatewayRequestHeadersProvider"></param>
        /// <param name="productInfoProvider"></param>
        protected GatewayClientProvider(ILogger logger, Autodesk.Revit.CloudConfiguration.ICloudConfigurationProvider cloudConfigurationProvider, GatewayRequestHeadersProvider gatewayRequestHeadersProvider, Autodesk.Revit.CloudWorksharing.Shared.IProductInfoProvider productInfoProvider)
        {
            _logger = logger;
            _cloudConfigurationProvider = cloudConfigurationProvider;
            _gatewayRequestHeadersProvider = gatewayRequestHeadersProvider;
            _productInfoProvider = productInfoProvider;
        }

        /// <summary>
        /// Configure the Service Collection with standard pipeline modifiers
        /// </summary>
        protected void ConfigurePipelineModifiers(Microsoft.Extensions.DependencyInjection.ServiceCollection sc,
            RestClientOptions restClientOptions)
        {
            // Modifiers already present on the options are kept, and the ones below are appended
            // after them.
            var pipelineModifiers = restClientOptions.PipelineModifiers ??=
                                    new List<Action<IRestClientPipeline, IServiceProvider>>();

            // Runs once for each pipeline built for this client.
            pipelineModifiers.Add((pipe, provider) =>
            {
                // By default Http yields every 100th request to improve performance when deadlocking.
                // However we are invoking this from the main Revit.exe thread. Need to wait for response before returning.
                // Because it runs on the main thread with high priority, this won't cause responsiveness issues
                ((IRestRequestClientPipeline)pipe).Options.YieldPerHandler = false;
            });

            // Each AddHandlerFirst puts its handler at the front, so handlers added later run
            // before those added earlier.
            pipelineModifiers.Add((pipe, provider) => pipe.AddHandlerFirst(new GatewayLoggingHandler(_logger)));
            pipelineModifiers.Add((pipe, provider) => pipe.AddHandlerFirst(new RequestHeadersHandler(_productInfoProvider)));
            // The handler uses the client interface name, for example "IAnalyticsClient", in the
            // consumer source header.
            pipelineModifiers.Add((pipe, provider) => pipe.AddHandlerFirst(new GatewayRequestHeadersHandler(typeof(T).Name, _gatewayRequestHeadersProvider)));
            pipelineModifiers.Add((pipe, provider) => pipe.AddHandlerFirst(new AutodeskHttpDetailedErrorHandler()));
            // Added last, so it is the outermost handler and clears the context before any other
            // handler runs.
            pipelineModifiers.Add((pipe, provider) => pipe.AddHandlerFirst(new SynchronizationContextHandler()));

            // Options are registered per options type Y, so each gateway client keeps its own
            // retry settings.
            sc.Configure<Y>(options =>
            {
                options.RestClientOptions = restClientOptions;

                // Unless you have strong knowledge of this part of the SDK, do not change these values
                options.CircuitBreaker = null;
                // Circuit breaking is off, so failures are handled only by these retries.
                options.Retries = 3;
                options.RetryAfter = true;
            });
        }
        /// <summary>
        /// Returns the uri of the gateway service endpoint
        /// </summary>
        /// <returns></returns>
        protected override Autodesk.Http.UriFragment GetHostUri(string region)
        {
            var serviceName = _cloudConfigurationProvider.GatewayServiceName;
            // Blocks the calling thread until the endpoint lookup finishes.
            var svcEndpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(region, serviceName).Result;
            // Thrown when the configuration has no endpoint for this service in the given region.
            if (svcEndpoint == null) { throw new ArgumentNullException(serviceName + "'s endpoint"); }

            return new Autodesk.Http.UriFragment()
            {
                Host = svcEndpoint.Host,
                Port = svcEndpoint.Port,
                Path = svcEndpoint.Path,
                Scheme = svcEndpoint.Scheme
            };
        }

        /// <summary>
        /// Add the client specialized in the constructor.  Code is the same for each clients.
        /// </summary>
        protected override void AddClient(Microsoft.Extensions.DependencyInjection.ServiceCollection sc, Autodesk.Http.RestClientOptions options)
        {
            // Must run before the client is registered so the options are in place when the client
            // is built.
            ConfigurePipelineModifiers(sc, options);
            AddClientToServiceCollection(sc);

            // Takes the request signer from the authorization settings in the options configured
            // above.
            sc.ConfigureOAuth2ThreeLeggedClient<T, Y>(threeLeggedOptions =>
                threeLeggedOptions.RestClientOptions.Authorization.CustomSigner);
        }

        /// <summary>
        /// Adds the specific gateway client to the service collection
        /// </summary>
        /// <param name="sc"></param>
        protected abstract void AddClientToServiceCollection(Microsoft.Extensions.DependencyInjection.IServiceCollection sc);
    }
}
