// Stand-in for the host's API: an add-in application without user interface.
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public interface IExternalDBApplication
    {
        ExternalDBApplicationResult OnStartup(ControlledApplication application);

        ExternalDBApplicationResult OnShutdown(ControlledApplication application);
    }
}
