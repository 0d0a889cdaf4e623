// Stand-in for the host's API: one of the host's external services, which keeps the servers add-ins register.
namespace Autodesk.Revit.DB.ExternalService
{
    public interface IExternalService
    {
    }
}
