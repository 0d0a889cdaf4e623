// Stand-in for the host's API: the geometry definition of a rebar shape.
namespace Autodesk.Revit.DB.Structure
{
    public abstract class RebarShapeDefinition
    {
    }
}
