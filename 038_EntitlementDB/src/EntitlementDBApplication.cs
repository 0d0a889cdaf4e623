/*
 * Registers an entitlement server with Revit once the application has initialized: OnStartup only
 * subscribes the handler, which then creates an EntitlementExternalServer and passes it to the
 * registration utility.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB;

namespace EntitlementDB
{

  public class EntitlementDBApplication : IExternalDBApplication
    {
        public ExternalDBApplicationResult OnShutdown(ControlledApplication application)
        {
            return ExternalDBApplicationResult.Succeeded;
        }

        public ExternalDBApplicationResult OnStartup(ControlledApplication application)
        {
            // No server exists until this event fires.
            application.ApplicationInitialized += HandleApplicationInitialized;
            return ExternalDBApplicationResult.Succeeded;
        }

        private void HandleApplicationInitialized(object sender, ApplicationInitializedEventArgs args)
        {
            // A sender that is not an Application gives null here, so the next line throws.
            var app = sender as Autodesk.Revit.ApplicationServices.Application;
            var service = app.CreateInstanceWithExtendedApiServices<EntitlementExternalServer>();
            EntitlementExternalServiceUtils.RegisterEntitlementExternalServer(service);
        }
    }
}
