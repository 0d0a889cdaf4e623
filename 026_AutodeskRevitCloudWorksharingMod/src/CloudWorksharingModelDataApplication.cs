/*
 * Hooks this assembly into Revit's startup by subscribing two handlers to the controlled
 * application's events. When the extended API asks for configuration, the handler registers the
 * model data services as singletons. When the application has initialized, the other handler
 * resolves a logger into the static Logger property. It also installs an accessor into
 * RSCloudClientInterop, so code on that side can resolve services through the same Application.
 * Logger stays null until the initialized event has run.
 */
using Autodesk.C4R.Model.Client;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudWorksharing.ModelData.CollaborationCache;
using Autodesk.Revit.CloudWorksharing.ModelData.PacCache;
using Autodesk.Revit.CloudWorksharing.ModelData.Retries;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;

namespace Autodesk.Revit.CloudWorksharing.ModelData
{
    /// <summary>
    /// Class for starting up the ModelData assembly as an External DB Application.
    /// </summary>
    public class CloudWorksharingModelDataApplication : IExternalDBApplication
    {
        /// <summary>
        /// Logger instance.
        /// </summary>
        public static ILogger Logger { get; private set; } = null;

        /// <summary>
        /// Load Model Data Services for extended API.
        /// </summary>
        public ExternalDBApplicationResult OnStartup(ControlledApplication application)
        {
            // Service registration only happens inside this handler, so the services exist only if
            // Revit raises ExtendedApiToConfigure after this subscription.
            application.ExtendedApiToConfigure += new EventHandler<ExtendedApiToConfigureEventArgs>(ConfigureExtendedApi);
            // The logger and the interop accessor are set only from this handler.
            application.ApplicationInitialized += new EventHandler<ApplicationInitializedEventArgs>(HandleApplicationInitialized);
            return ExternalDBApplicationResult.Succeeded;
        }

        /// <summary>
        /// Standard shutdown
        /// </summary>
        public ExternalDBApplicationResult OnShutdown(ControlledApplication application)
        {
            // No subscriptions are removed here.
            return ExternalDBApplicationResult.Succeeded;
        }

        /// <summary>
        /// Register the APIs to the Extended Revit Framework.
        /// </summary>
        private void ConfigureExtendedApi(object sender, ExtendedApiToConfigureEventArgs args)
        {
            // Each registration is a singleton, so one instance per service container is shared by
            // all consumers; ModelDataReadService takes IPacCacheService through its constructor,
            // so it receives this same cache instance.
            args.Services.AddSingleton<ICollaborationCacheService, CollaborationCacheService>();

            args.Services.AddSingleton<IPacCacheService, PacCacheService>();

            args.Services.AddSingleton<IModelDataReadService, ModelDataReadService>();

            args.Services.AddSingleton<IModelDataWriteService, ModelDataWriteService>();

            args.Services.AddSingleton<ISingleUserCloudModelService, SingleUserCloudModelService>();

            // The retry algorithm factory is registered alongside the retrier.
            args.Services.AddSingleton<IModelAccessRetryAlgorithmFactory, ModelAccessRetryAlgorithmFactory>();

            args.Services.AddSingleton<IModelAccessRetrier, ModelAccessRetrier>();
        }

        /// <summary>
        /// Register for the application initialized event.
        /// </summary>
        private void HandleApplicationInitialized(object sender, ApplicationInitializedEventArgs args)
        {
            // The sender is treated as the Application that raised the event, and the logger is
            // taken from its extended API services.
            Logger = (sender as Application).GetExtendedApiService<ILogger>();
            // This replaces the static accessor instance with one bound to this Application, so
            // later service lookups through RSCloudClientInterop reach this application's extended
            // API.
            RSCloudClientInterop.ExtendedRevitApiAccessor.Instance = new ExtendedRevitApiAccessorImpl(sender as Application);
        }
    }

    /// <summary>
    /// Adapts the interop accessor base class to a Revit Application by holding the application and
    /// forwarding each service lookup to it.
    /// </summary>
    internal class ExtendedRevitApiAccessorImpl : RSCloudClientInterop.ExtendedRevitApiAccessor
    {
        private readonly Application _app = null;
        public ExtendedRevitApiAccessorImpl(Application app)
        {
            _app = app;
        }

        /// <summary>
        /// Each call resolves the service again through the held application.
        /// </summary>
        public ServiceType GetExtendedApiService<ServiceType>() { return _app.GetExtendedApiService<ServiceType>(); }
    }
}
