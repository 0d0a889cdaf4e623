// Stand-in for the host's API: a server of the host's snapping service, asked for the snaps of a view near the cursor.
namespace Autodesk.Revit.DB.ExternalService
{
    public interface ISnappingServer : IExternalServer
    {
        void FindSnaps(SnappingServiceData snappingServiceData);
    }
}
