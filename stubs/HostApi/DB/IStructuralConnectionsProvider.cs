// Stand-in for the host's API: the add-in that provides the host's structural connections.
namespace Autodesk.Revit.DB
{
    public interface IStructuralConnectionsProvider
    {
    }
}
