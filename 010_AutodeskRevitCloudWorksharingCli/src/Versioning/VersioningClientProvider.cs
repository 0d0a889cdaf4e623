/*
 * Builds the versioning service client for a region. GetHostUri asks the cloud configuration for
 * the versioning service endpoint and copies its parts into a UriFragment. AddClient adds pipeline
 * modifiers that insert logging, header and synchronization-context handlers. It also configures
 * retry options before registering the default versioning client. The base class calls both
 * methods when a region's client is first requested and caches the result.
 */
using Autodesk.C4R.Versioning.Client;
using Autodesk.C4R.Versioning.Client.Logging;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.CloudWorksharing.Clients.Shared;
using Autodesk.Revit.CloudWorksharing.Shared;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;

namespace Autodesk.Revit.CloudWorksharing.Clients.Versioning
{
    /// <summary>
    /// Provides a versioning client by invoking a versioning service 
    /// </summary>
    public class VersioningClientProvider : CloudWorksharingClientProviderBase<Autodesk.C4R.Versioning.Client.IVersioningClient>
    {
        private readonly ILogger _logger;
        private readonly ICloudConfigurationProvider _cloudConfigurationProvider;
        private readonly IProductInfoProvider _productInfoProvider;

        public VersioningClientProvider(ILogger logger, ICloudConfigurationProvider cloudConfigurationProvider, IProductInfoProvider productInfoProvider)
        {
            _logger = logger;
            _cloudConfigurationProvider = cloudConfigurationProvider;
            _productInfoProvider = productInfoProvider;
        }


        protected override Autodesk.Http.UriFragment GetHostUri(string region)
        {
            var serviceName = _cloudConfigurationProvider.VersioningServiceName;

            // Blocks on the asynchronous lookup with Result, so a failure inside it arrives
            // wrapped in an AggregateException.
            var host = _cloudConfigurationProvider.GetServiceEndpointAsync(region, serviceName).Result;
            if (host == null)
            {
                // A missing endpoint stops client creation. The exception's parameter name is the
                // service name followed by "'s endpoint".
                throw new ArgumentNullException(serviceName + "'s endpoint");
            }

            var uri = new Autodesk.Http.UriFragment
            {
                Host = host.Host,
                Port = host.Port,
                Path = host.Path,
                Scheme = host.Scheme
            };

            return uri;
        }

        protected override void AddClient(ServiceCollection sc, Autodesk.Http.RestClientOptions restOptions)
        {
            // Modifiers already on the options are kept; a new list is created only when none is
            // set.
            var modifiers = restOptions.PipelineModifiers ??= new System.Collections.Generic.List<Action<Autodesk.Http.Pipeline.IRestClientPipeline, IServiceProvider>>();

            modifiers.Add((Autodesk.Http.Pipeline.IRestClientPipeline pipe, IServiceProvider provider) => {
                (pipe as Autodesk.Http.Pipeline.IRestRequestClientPipeline).Options.YieldPerHandler = false;
            });

             // Each AddHandlerFirst puts its handler at the front. If the modifiers run in list
             // order, the final front-to-back order is synchronization context, then request
             // headers, then logging.
             modifiers.Add((Autodesk.Http.Pipeline.IRestClientPipeline pipe, IServiceProvider provider) => {
                pipe.AddHandlerFirst(new VersioningLoggingHandler(_logger));
            });

            modifiers.Add((Autodesk.Http.Pipeline.IRestClientPipeline pipe, IServiceProvider provider) => {
                pipe.AddHandlerFirst(new RequestHeadersHandler(_productInfoProvider));
            });

            modifiers.Add((Autodesk.Http.Pipeline.IRestClientPipeline pipe, IServiceProvider provider) => {
                pipe.AddHandlerFirst(new SynchronizationContextHandler());
            });


            //configure options for retries
            sc.Configure<VersioningOptions>(options =>
            {
                // The options object passed in already carries the host and signer from the base
                // class, plus the modifiers added above.
                options.RestClientOptions = restOptions;
                // Circuit breaking is switched off, Retries is set to 3 and RetryAfter is enabled;
                // how these are applied is up to the versioning client library.
                options.CircuitBreaker = null;
                options.Retries = 3;
                options.RetryAfter = true;
            });

            // Registers the versioning client in this collection so the base class can resolve
            // IVersioningClient from it, with the options configured above.
            sc.AddVersioningDefault();
        }
    }
}
