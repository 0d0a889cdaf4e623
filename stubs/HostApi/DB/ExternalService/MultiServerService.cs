// Stand-in for the host's API: an external service that calls every server added to it.
namespace Autodesk.Revit.DB.ExternalService
{
    public class MultiServerService : ExternalService
    {
        public MultiServerService(ExternalServiceId serviceId) : base(serviceId) { }
    }
}
