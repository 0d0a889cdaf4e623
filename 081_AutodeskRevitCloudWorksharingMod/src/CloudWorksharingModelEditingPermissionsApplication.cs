using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Microsoft.Extensions.DependencyInjection;

namespace Autodesk.Revit.CloudWorksharing.ModelEditingPermissions
{
    /// <summary>
    /// Application object that the Revit loader calls on startup
    /// to register the model editing permissions service.
    /// </summary>
    public class CloudWorksharingModelEditingPermissionsApplication : IExternalDBApplication
    {
        public ExternalDBApplicationResult OnStartup(ControlledApplication application)
        {
            // Registration is deferred to the extended API event, so the service is only added
            // when the host builds its service collection.
            application.ExtendedApiToConfigure += ConfigureExtendedApi;
            return ExternalDBApplicationResult.Succeeded;
        }

        public ExternalDBApplicationResult OnShutdown(ControlledApplication application)
        {
            // Nothing to release here; the singleton's lifetime belongs to the host's service
            // container.
            return ExternalDBApplicationResult.Succeeded;
        }

        /// <summary>
        /// AddSingleton means every consumer of IModelEditingPermissionsService shares one
        /// instance, so the service must not hold per-call state.
        /// </summary>
        private void ConfigureExtendedApi(object sender, ExtendedApiToConfigureEventArgs args)
        {
            // Make our model editing functionality available via an extended API
            args.Services.AddSingleton<IModelEditingPermissionsService, ModelEditingPermissionsService>();
        }
    }
}
