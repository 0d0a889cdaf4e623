/*
 * Lazily builds a dependency-injection container holding the ServerApp given through the static
 * Application property and lets callers fetch services from it. The first Instance access
 * constructs the container, which throws NullReferenceException if Application is still null, so
 * Application has to be set first. The constructor stores itself in _instance, so later changes to
 * Application do not reach the container already built.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Autodesk.Revit.Addin.ElectricalConductorCableUI
{
    internal class ServicesManager
    {
        readonly ServiceProvider _serviceProvider;
        private static ServicesManager _instance = null;
        public static ServerApp Application
        {
            get;
            set;
        }

        public static ServicesManager Instance
        {
            get
            {
                return _instance ?? (new ServicesManager());
            }
        }

        private ServicesManager()
        {
            IServiceCollection services = new ServiceCollection();
            _serviceProvider = ConfigureServices(services).BuildServiceProvider();
            _instance = this;
        }

       

        IServiceCollection ConfigureServices(IServiceCollection services)
        {
            if (Application == null)
            {
                throw new NullReferenceException();
            }
            services.AddSingleton(Application);
            return services;
        }


        public bool TryGetService<T>(out T service)
        {
            service = _serviceProvider.GetService<T>();
            return service != null;
        }
    }
}
