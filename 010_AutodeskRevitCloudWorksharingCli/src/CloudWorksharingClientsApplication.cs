/*
 * Registers the cloud worksharing services and REST client providers with the host application's
 * dependency injection container. OnStartup subscribes ConfigureExtendedApi to the
 * ExtendedApiToConfigure event. When the host raises that event, the five Configure methods run in
 * turn, each adding singletons to the same args.Services collection. Shared services (pipeline
 * logger, journal logger, user info and product info) come first. Then each gateway, management,
 * model and versioning client interface gets its own ICloudWorksharingClientProvider<T>.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudWorksharing.Clients.Gateway;
using Autodesk.Revit.CloudWorksharing.Clients.Management;
using Autodesk.Revit.CloudWorksharing.Clients.Model;
using Autodesk.Revit.CloudWorksharing.Clients.Shared;
using Autodesk.Revit.CloudWorksharing.Clients.Versioning;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Microsoft.Extensions.DependencyInjection;

namespace Autodesk.Revit.CloudWorksharing.Clients
{
    public class CloudWorksharingClientsApplication : IExternalDBApplication
    {
        public ExternalDBApplicationResult OnStartup(ControlledApplication application)
        {
            // Nothing is registered at startup itself; all registration waits until the host
            // raises ExtendedApiToConfigure.
            application.ExtendedApiToConfigure += ConfigureExtendedApi;

            return ExternalDBApplicationResult.Succeeded;
        }

        /// <summary>
        /// Shutdown does no cleanup, leaves the event subscription in place and always reports
        /// success.
        /// </summary>
        public ExternalDBApplicationResult OnShutdown(ControlledApplication application)
        {
            return ExternalDBApplicationResult.Succeeded;
        }

        /// <summary>
        /// Every step writes to the collection in args, and no service type is registered twice
        /// across these methods, so none of them overrides another's registration.
        /// </summary>
        private void ConfigureExtendedApi(object sender, ExtendedApiToConfigureEventArgs args)
        {
            ConfigureShared(sender, args);
            ConfigureGatewayClients(sender, args);
            ConfigureManagementClients(sender, args);
            ConfigureModelClients(sender, args);
            ConfigureVersioningClients(sender, args);
        }

        private void ConfigureShared(object sender, ExtendedApiToConfigureEventArgs args)
        {
            // This is the Microsoft ILogger that VersioningClientProvider takes in its constructor
            // when resolved from this container, which sends its pipeline log lines to the
            // journal.
            args.Services.AddSingleton<Microsoft.Extensions.Logging.ILogger, ClientPipelineJournalLogger>();
            args.Services.AddSingleton<ICloudWorksharingJournalLogger, CloudWorksharingJournalLogger>();
            // Registered as a ready-made instance built from the event sender cast to Application;
            // if the sender is not an Application, the cast yields null and null is passed to the
            // constructor.
            args.Services.AddSingleton<IUserInfoProvider>(new UserInfoProvider(sender as Application));
            args.Services.AddSingleton<IProductInfoProvider, ProductInfoProvider>();
        }

        private void ConfigureGatewayClients(object sender, ExtendedApiToConfigureEventArgs args)
        {
            // These two are registered by their concrete class, so consumers resolve them by that
            // class rather than through an interface.
            args.Services.AddSingleton<UPIUtilitySCH>();
            args.Services.AddSingleton<GatewayRequestHeadersProvider>();
            args.Services.AddSingleton<ICloudWorksharingClientProvider<Autodesk.Gateway.Client.Analytics.IAnalyticsClient>, AnalyticsClientProvider>();
            args.Services.AddSingleton<ICloudWorksharingClientProvider<Autodesk.Gateway.Client.Feature.IFeatureFlagsClient>, FeatureFlagsClientProvider>();
            args.Services.AddSingleton<ICloudWorksharingClientProvider<Autodesk.Gateway.Client.Forge.IForgeDmClient>, ForgeDmClientProvider>();
            args.Services.AddSingleton<ICloudWorksharingClientProvider<Autodesk.Gateway.Client.Notification.INotificationClient>, NotificationClientProvider>();
        }

        private void ConfigureManagementClients(object sender, ExtendedApiToConfigureEventArgs args)
        {
            args.Services.AddSingleton<ICloudWorksharingClientProvider<Autodesk.Management.Client.IManagementClient>, ManagementClientProvider>();
        }

        private void ConfigureModelClients(object sender, ExtendedApiToConfigureEventArgs args)
        {
            args.Services.AddSingleton<ICloudWorksharingClientProvider<Autodesk.C4R.Model.Client.IModelDataClient>, ModelDataClientProvider>();
            args.Services.AddSingleton<ICloudWorksharingClientProvider<Autodesk.C4R.Model.Client.IModelPermissionClient>, ModelPermissionsClientProvider>();
            args.Services.AddSingleton<ICloudWorksharingClientProvider<Autodesk.C4R.Model.Client.IModelsDataClient>, ModelsClientProvider>();
            args.Services.AddSingleton<ICloudWorksharingClientProvider<Autodesk.C4R.Model.Client.ISyncQueueClient>, ModelSyncQueueClientProvider>();
        }

        private void ConfigureVersioningClients(object sender, ExtendedApiToConfigureEventArgs args)
        {
            // VersioningClientProvider needs an ILogger, an ICloudConfigurationProvider and an
            // IProductInfoProvider; the first and last are registered in ConfigureShared.
            args.Services.AddSingleton<ICloudWorksharingClientProvider<Autodesk.C4R.Versioning.Client.IVersioningClient>, VersioningClientProvider>();
        }
    }
}
