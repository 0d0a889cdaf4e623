/*
 * Registers the section properties server with Revit at startup. It looks up the structural
 * sections service, adds the server and makes it the active one, and reports Failed if the service
 * is not a single-server service. The field holds the server for the application's lifetime.
 */
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;

namespace SectionProperties
{
    public class ServerApp : Autodesk.Revit.UI.IExternalApplication
    {
        SectionPropertiesServer _sectionTypeServer;

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication application)
        {
            _sectionTypeServer = new SectionPropertiesServer();

            SingleServerService service = ExternalServiceRegistry.GetService(_sectionTypeServer.GetServiceId()) as
                                              SingleServerService;

            if (service != null)
            {
                service.AddServer(_sectionTypeServer);
                service.SetActiveServer(_sectionTypeServer.GetServerId());
                return Result.Succeeded;
            }
            return Result.Failed;

        }


    }
}
