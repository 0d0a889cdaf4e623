/*
 * Registers a parameter server with Revit's external parameter service at startup, and fetches the
 * parameters home page origin in the background once Revit finishes initializing. OnStartup keeps
 * the UI application and product info in static properties and creates the server with the main
 * window handle. It succeeds only if the service is a single-server service: it then adds and
 * activates the server, hands the application to the analytics singleton, and subscribes to
 * ApplicationInitialized. HomePage stays null until the background task completes, and the browser
 * window checks for that before building its URL.
 */
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using UnifiedParameters.Helpers;

namespace UnifiedParameters
{
    class EApplication:IExternalApplication
    {
        private Interop.ExternalParameterServer server;
        public static UIControlledApplication UIApp { get; protected set; }
        public static RevitProductInfo ProductInfo { get; protected set; }

        public static string HomePage { get; private set; }

        public Result OnStartup(UIControlledApplication uiApp)
        {
            UIApp = uiApp;
            ProductInfo = new RevitProductInfo(uiApp.ControlledApplication);

            server = new Interop.ExternalParameterServer(UIApp.MainWindowHandle);
            ExternalService service = ExternalServiceRegistry.GetService(server.GetServiceId());
            // GetService returns the base ExternalService, but AddServer and SetActiveServer exist
            // only on SingleServerService, so any other service type makes startup return Failed
            // without registering anything.
            if (service is SingleServerService svc)
            {
                svc.AddServer(server);
                svc.SetActiveServer(server.GetServerId());

                // Analytics needs the application and add-in id before collectADPData sends
                // anything; until this call it returns early.
                ParametersServiceAnalytics.Instance.setApplication(uiApp);

                uiApp.ControlledApplication.ApplicationInitialized += HandleApplicationInitialized;

                return Result.Succeeded;
            }
            return Result.Failed;
        }

        public Result OnShutdown(UIControlledApplication uiApp)
        {
            UIApp = null;
            return Result.Succeeded;
        }

        private void HandleApplicationInitialized(object sender, ApplicationInitializedEventArgs args)
        {
            var app = sender as Application;
            ICloudConfigurationProvider cloudConfigurationProvider = app.GetExtendedApiService<ICloudConfigurationProvider>();
            if (cloudConfigurationProvider == null)
            {
                throw new ArgumentException(nameof(cloudConfigurationProvider));
            }
            // The cloud lookup runs off the UI thread, so until it completes, anything reading
            // HomePage gets null.
            System.Threading.Tasks.Task.Run(() =>
            {
                HomePage = cloudConfigurationProvider.GetUpsOriginAsync().Result;
            });
        }
    }
}
