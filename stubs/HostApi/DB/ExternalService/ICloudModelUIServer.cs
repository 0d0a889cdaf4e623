// Stand-in for the host's API: the add-in side of the host's cloud model user interface, kept by the entitlement service.
namespace Autodesk.Revit.DB.ExternalService
{
    public interface ICloudModelUIServer
    {
    }
}
