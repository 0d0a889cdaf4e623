/*
 * Keeps one client of type T per region string and builds it on first request through its own
 * dependency-injection container. GetClient checks the cache under a lock and, on a miss, calls
 * CreateClient. CreateClient takes options from GetClientOptions, lets the subclass register
 * services with AddClient, then resolves T. Subclasses supply each region's host and the service
 * registration.
 */
using Autodesk.Http.CircuitBreaker;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Http;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using Autodesk.Http.Pipeline;

namespace Autodesk.Revit.CloudWorksharing.Clients.Shared
{
    public abstract class CloudWorksharingClientProviderBase<T> : ICloudWorksharingClientProvider<T>
    {
        /// <summary>
        /// Maps a region to its host, which GetClientOptions sets as the options' Host.
        /// </summary>
        protected abstract UriFragment GetHostUri(string region);
        
        /// <summary>
        /// Must register T in sc from options, since CreateClient resolves T from this collection.
        /// </summary>
        protected abstract void AddClient(ServiceCollection sc, RestClientOptions options);

        readonly object _lockObject = new object();
        readonly Dictionary<string, T> _clients = new Dictionary<string, T>();


        /// <summary>
        /// Get the client
        /// </summary>
        /// <param name="region">"us" or "eu"</param>
        /// <returns></returns>
        public T GetClient(string region)
        {
            // Every read and write on the Dictionary is made under the lock.
            lock (_lockObject)
            {
                // Creation runs inside the lock, so concurrent first calls for one region build a
                // single client.
                if (!_clients.ContainsKey(region))
                {
                    _clients[region] = CreateClient(region);
                }

                return _clients[region];
            }
        }


        protected T CreateClient(string region)
        {
            var sc = new ServiceCollection();

            var clientOptions = GetClientOptions(region);

            AddClient(sc, clientOptions);

            var serviceProvider = sc.BuildServiceProvider();
            var client = serviceProvider.GetService<T>();

            return client;
        }

        protected RestClientOptions GetClientOptions(string region)
        {
            var hostUri = GetHostUri(region);

            // Requests are signed by a custom AutodeskNetOAuth2Signer.
            var restOptions = new RestClientOptions()
            {
               Authorization = new AuthorizationOptions
               {
                    SignerType = RequestSignerType.Custom,
                    CustomSigner = new AutodeskNetOAuth2Signer()
                }
            };
            restOptions.Host = hostUri;
            
            return restOptions;
        }
    }
}
