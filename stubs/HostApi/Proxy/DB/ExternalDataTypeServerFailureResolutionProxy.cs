// Stand-in for the host's API: the host-side object behind the failure resolution of outside data.
namespace Autodesk.Revit.Proxy.DB
{
    public class ExternalDataTypeServerFailureResolutionProxy
    {
    }
}
