// Stand-in for the host's API: what loading or unloading a link ended with.
namespace Autodesk.Revit.DB
{
    public class LinkLoadResult
    {
    }
}
