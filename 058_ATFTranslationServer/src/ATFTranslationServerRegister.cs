using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.Events;
using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;

namespace ATFTranslationServer
{
    // Add-in which registers add-ins which provide translation services.

    // Register this one for startup/shutdown.
    public class ATFTranslationServerRegister : IExternalDBApplication
    {
        /// <summary>
        /// Implement IExternalDBApplication.OnStartup()
        /// </summary>
        /// <param name="application">Application expected to be Autodesk.Revit.ApplicationServices.ControlledApplication</param>
        /// <returns>Succeeded</returns>
        public ExternalDBApplicationResult OnStartup(ControlledApplication application)
        {
            // Registration waits for ApplicationInitialized, since the external service registry
            // is used only once the application is fully up.
            application.ApplicationInitialized += new System.EventHandler<ApplicationInitializedEventArgs>(AppInitializedHandler);
            // Startup reports success even though registration happens later and may not occur.
            return ExternalDBApplicationResult.Succeeded;
        }

        /// <summary>
        /// Implement IExternalDBApplication.OnShutdown()
        /// </summary>
        /// <param name="application">Application expected to be Autodesk.Revit.ApplicationServices.ControlledApplication</param>
        /// <returns>Succeeded</returns>
        public ExternalDBApplicationResult OnShutdown(ControlledApplication application)
        {
            // Nothing is unregistered at shutdown; the server stays added for the session.
            return ExternalDBApplicationResult.Succeeded;
        }

        /// <summary>
        /// Handle event Revit Application is fully initialized, and ready for use.
        /// Sets the ATFTransaltionService to use the ATFTranslationServer.
        /// </summary>
        /// <param name="sender">Invoker of the event</param>
        /// <param name="args">Event argument.</param>
        public void AppInitializedHandler(object sender, ApplicationInitializedEventArgs args)
        {
            // Retrieves the ATFTranslation Service
            var serverService = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.ATFTranslationService) as SingleServerService;
            
            // If the service is missing or is not a single-server service, nothing is registered
            // and translation keeps its previous server.
            if (serverService != null)
            {
                // Register the server
                var expServer = new ATFTranslationServer();
                // The server must be added before it can be made active by id.
                serverService.AddServer(expServer);

                // Set the active server to the ATFTranslationServer
                serverService.SetActiveServer(expServer.GetServerId());
            }
        }
    }
}
