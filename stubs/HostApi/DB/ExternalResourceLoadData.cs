// Stand-in for the host's API: one resource of a batch the host is about to load.
namespace Autodesk.Revit.DB
{
    public class ExternalResourceLoadData
    {
    }
}
