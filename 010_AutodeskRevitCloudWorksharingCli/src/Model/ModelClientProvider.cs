using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Autodesk.Http;
using Autodesk.Http.Pipeline;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.C4R.Model.Client.Logging;
using Microsoft.Extensions.DependencyInjection;
using Autodesk.C4R.Model.Client;
using Autodesk.Revit.CloudWorksharing.Clients.Shared;

namespace Autodesk.Revit.CloudWorksharing.Clients.Model
{
    /// <summary>
    /// Class that knows how to instatiate a model data client
    /// </summary>
    public abstract class ModelClientProvider<T> : CloudWorksharingClientProviderBase<T>
    {
        /// <summary>
        /// Shared by every model client provider that derives from this class.
        /// </summary>
        private readonly ILogger _logger;
        private readonly ICloudConfigurationProvider _cloudConfigurationProvider;
        private readonly Autodesk.Revit.CloudWorksharing.Shared.IModelAccessRetrier _modelAccessRetrier;
        private readonly Autodesk.Revit.CloudWorksharing.Shared.IProductInfoProvider _productInfoProvider;

        /// <summary>
        /// The name of this Model client's service
        /// </summary>
        protected abstract string ServiceName { get; }

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="cloudConfigurationProvider"></param>
        /// <param name="modelAccessRetrier"></param>
        /// <param name="productInfoProvider"></param>
        protected ModelClientProvider(ILogger logger, ICloudConfigurationProvider cloudConfigurationProvider, Autodesk.Revit.CloudWorksharing.Shared.IModelAccessRetrier modelAccessRetrier, Autodesk.Revit.CloudWorksharing.Shared.IProductInfoProvider productInfoProvider)
        {
            _cloudConfigurationProvider = cloudConfigurationProvider;
            _logger = logger;
            _modelAccessRetrier = modelAccessRetrier;
            _productInfoProvider = productInfoProvider;
        }

        /// <summary>
        /// Returns the uri of this Model client's service endpoint
        /// </summary>
        /// <returns></returns>
        protected override UriFragment GetHostUri(string region)
        {
            // ServiceName is virtual, so derived classes must have set its backing data before
            // this runs. Blocks until the lookup finishes.
            var svcEndpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(region, ServiceName).Result;
            // Thrown when the configuration has no endpoint for this service in the given region.
            if (svcEndpoint == null) { throw new ArgumentNullException(ServiceName + "'s endpoint"); }

            return new UriFragment()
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
        protected override void AddClient(ServiceCollection sc, RestClientOptions restOptions)
        {
            // Modifiers already present on the options are kept, and the ones below are appended
            // after them.
            var pipelineModifiers = restOptions.PipelineModifiers ??= new List<Action<IRestClientPipeline, IServiceProvider>>();

            // Runs once for each pipeline built for this client.
            pipelineModifiers.Add((pipe, provider) =>
            {
                // By default Http yields every 100th request to improve performance when deadlocking.
                // However we are invoking this from the main Revit.exe thread. Need to wait for response before returning.
                // Because it runs on the main thread with high priority, this won't cause responsiveness issues
                ((IRestRequestClientPipeline)pipe).Options.YieldPerHandler = false;
            });

            // Each AddHandlerFirst puts its handler at the front, so the last one added runs
            // first.
            pipelineModifiers.Add((pipe, provider) => pipe.AddHandlerFirst(new ModelLoggingHandler(_logger))); // Logging requests
            pipelineModifiers.Add((pipe, provider) => pipe.AddHandlerFirst(new RequestHeadersHandler(_productInfoProvider))); // Adds headers to requests
            // Model clients use DetailedErrorHandler, not the AutodeskHttpDetailedErrorHandler
            // used by the gateway and management clients.
            pipelineModifiers.Add((pipe, provider) => pipe.AddHandlerFirst(new DetailedErrorHandler())); // Useful error messages
            pipelineModifiers.Add((pipe, provider) => pipe.AddHandlerFirst(new SynchronizationContextHandler()));
            // Added last, so access contention is handled outside every other handler, including
            // the context reset.
            pipelineModifiers.Add((pipe, provider) => pipe.AddHandlerFirst(new AccessContentionHandler(_modelAccessRetrier)));

            // All model client providers configure the same ModelOptions type.
            sc.Configure<ModelOptions>(options =>
            {
                options.RestClientOptions = restOptions;

                // Unless you have intimate knowledge of circuit breaker behavior do not change these
                options.CircuitBreaker = null;

                // Unless you have intimate knowledge of circuit breaker behavior do not change these
                options.Retries = 3;
                options.RetryAfter = true;
            });

            // Registers all model clients together, whichever T this provider was created for.
            sc.AddModelDefault(); // Adds the model clients to the collection
        }
    }
}
