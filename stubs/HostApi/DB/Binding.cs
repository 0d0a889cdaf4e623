// Stand-in for the host's API: what a parameter is bound to.
namespace Autodesk.Revit.DB
{
    public abstract class Binding
    {
    }
}
