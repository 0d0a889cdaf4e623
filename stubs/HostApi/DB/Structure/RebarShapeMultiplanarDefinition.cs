// Stand-in for the host's API: the out-of-plane part of a 3D rebar shape.
namespace Autodesk.Revit.DB.Structure
{
    public class RebarShapeMultiplanarDefinition
    {
        internal RebarShapeMultiplanarDefinition() { }
    }
}
