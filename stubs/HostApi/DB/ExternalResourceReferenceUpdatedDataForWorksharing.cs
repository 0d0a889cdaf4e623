// Stand-in for the host's API: a reference's updated keys for a workshared model (no server here updates any).
namespace Autodesk.Revit.DB
{
    public class ExternalResourceReferenceUpdatedDataForWorksharing
    {
    }
}
