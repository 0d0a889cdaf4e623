using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudWorksharing.DocumentManagement.ManagementClientWrappers;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Collaborate;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.C4R;
using Microsoft.Extensions.DependencyInjection;
using Autodesk.Revit.CloudWorksharing.DocumentManagement.GatewayClientWrappers;

namespace Autodesk.Revit.CloudWorksharing.DocumentManagement
{
    /// <summary>
    /// Startup only wires events; the cloud services are built once the application is initialized,
    /// because they need the full Application and the extended API services.
    /// </summary>
    public class DocumentManagementApplication : IExternalDBApplication
    {
        public ExternalDBApplicationResult OnStartup(ControlledApplication application)
        {
            // Set first so that every later journal call has an application to write to.
            CollaborateUtils.Application = application;

            DebugModeInterface.turnOnEnableCloudCollaboration();
            ManagementClientInterface.AddProductInformation(application.VersionName, application.VersionBuild);

            application.ApplicationInitialized += HandleApplicationInitialized;
            // Registers the services before they are resolved through
            // CreateInstanceWithExtendedApiServices in the initialization handler.
            application.ExtendedApiToConfigure += ConfigureExtendedApi;
            return ExternalDBApplicationResult.Succeeded;
        }

        public ExternalDBApplicationResult OnShutdown(ControlledApplication application)
        {
            Skyscraper.UnregisterClient();
            return ExternalDBApplicationResult.Succeeded;
        }

        void InitializeCloudExternalService(Autodesk.Revit.ApplicationServices.Application revitApp)
        {
            ExternalServiceId cloudExternalServiceId = BuiltInExternalServices.CloudExternalService;
            // Nothing is registered when the cloud service is absent or is not a single-server
            // service.
            if (ExternalServiceRegistry.GetService(cloudExternalServiceId) is SingleServerService cloudExternalService)
            {
                // Create the server.
                CloudResourceManager cloudResourceManager = revitApp.CreateInstanceWithExtendedApiServices<CloudResourceManager>();
                // The server and the navigation observer share one resource manager instance.
                var cloudExternalServer = revitApp.CreateInstanceWithExtendedApiServices<CloudExternalServer>(cloudResourceManager);

                // Add it to the service.
                cloudExternalService.AddServer(cloudExternalServer);

                // Set it as the active server.
                cloudExternalService.SetActiveServer(cloudExternalServer.GetServerId());

                // NPSD Listeners for GetHubs, GetProjects, GetFolderContents
                // Attach observer of that allows for browsing, viewing and choosing of cloud resources.
                CloudResourceNavigationObserver cloudResourceNavigationObserver = new CloudResourceNavigationObserver(cloudResourceManager);
                // Event handlers are attached only when the cloud service exists, so browsing
                // events go unanswered otherwise.
                cloudResourceNavigationObserver.Register(revitApp);
            }
        }

        void InitializeSkyscraperHost(Autodesk.Revit.ApplicationServices.Application revitApp)
        {
            var gatewaySkyscrapperClient = revitApp.CreateInstanceWithExtendedApiServices<SkyscraperClientHost>();
            Skyscraper.RegisterClient(gatewaySkyscrapperClient);
        }

        void HandleApplicationInitialized(object sender, ApplicationInitializedEventArgs args)
        {
            //attempt to create our cloud external service
            //we should only be able to create it once per Revit session.
            //when our attribute creates the server it should register itself with the service.
            //this will allow users to access using the External Service UI in Revit.
            InitializeCloudExternalService(sender as Autodesk.Revit.ApplicationServices.Application);

            // Set the default URLs
            Link.A360ResourceServer.InitializeA360ResourceServer(sender as Autodesk.Revit.ApplicationServices.Application);

            // The Skyscraper client registered here is unregistered in OnShutdown.
            InitializeSkyscraperHost(sender as Autodesk.Revit.ApplicationServices.Application);
        }

        void ConfigureExtendedApi(object sender, ExtendedApiToConfigureEventArgs args)
        {
            // registers the synchronous management client access dll in order for it to be made available
            args.Services.AddSingleton<ISynchronousManagementClientAccess, SynchronousManagementClientAccess>();

            // registers the RCM client dll so that it is made available to anything requiring an RCM client via dependency injection
            args.Services.AddSingleton<IRcmEntitlementAccessor, ManagementClientWrapper>();

            // registers the CloudWorksharingDocumentManagementService dll
            // so that it is made available to anything requiring it via dependency injection
            args.Services
                .AddSingleton<ICloudWorksharingDocumentManagementService,
                    CloudWorksharingDocumentManagementService>();
        }
    }
}
