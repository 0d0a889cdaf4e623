// Stand-in for the host's API: an external service that uses one server at a time.
namespace Autodesk.Revit.DB.ExternalService
{
    public interface ISingleServerService : IExternalService
    {
    }
}
