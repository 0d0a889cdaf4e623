// Stand-in for the host's API: the server the host asks whether the user may open cloud models.
namespace Autodesk.Revit.DB.ExternalService
{
    public interface IEntitlementExternalServer : IExternalServer
    {
        bool HasCloudModelEntitlement(bool allowThrow);
        bool HasWorksharedCloudModelEntitlement(bool allowThrow);
    }
}
