using System;
using System.Net.Http;

using Microsoft.Extensions.DependencyInjection;


namespace Autodesk.CoordinationModelDB.ForgeUtils
{
    /// <summary>
    /// The ClientServicesProxy singleton centralizes the start-up creation of all the library's ClientProxies,
    /// so users can avoid tedious management of the proxies via dependency injection.
    /// </summary>
    public class ClientServicesProxy
    {
        private static ClientServicesProxy _instance;
        private ServiceCollection _services;
        public ServiceProvider Provider { get; private set; }

        /// <summary>
        /// The instance is created on first read, and every later read returns that same instance.
        /// </summary>
        public static ClientServicesProxy Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ClientServicesProxy();
                }
                return _instance;
            }
        }

        internal ClientServicesProxy()
        {
            // Only ForgeClientDelegatingHandler is registered, as transient, so each resolve
            // builds a new handler. Any other type resolves to null.
            _services = new ServiceCollection();
            // Help us solve our dependency.
            _services.AddTransient<ForgeClientDelegatingHandler>();

            // Build the provider.
            Provider = _services.BuildServiceProvider();
        }

        /// <summary>
        /// Gets a registered client from the service provider, or null if it is not available.
        /// </summary>
        /// <typeparam name="T">The client type; must be a class.</typeparam>
        public static T GetClient<T>() where T : class
        {
            // GetService gives null for an unregistered type, and an InvalidOperationException
            // raised during resolution also ends in null. Callers must check the result.
            var clientType = typeof(T);
            T client;
            client = default(T);
            try
            {
                client = Instance.Provider.GetService<T>();
            }
            catch (InvalidOperationException ex)
            {
                var message = ex.Message;
            }
            return client;
        }
    }

}
