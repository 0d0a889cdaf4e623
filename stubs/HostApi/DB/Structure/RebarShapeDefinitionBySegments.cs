// Stand-in for the host's API: a rebar shape defined by straight segments.
namespace Autodesk.Revit.DB.Structure
{
    public class RebarShapeDefinitionBySegments : RebarShapeDefinition
    {
        internal RebarShapeDefinitionBySegments() { }
    }
}
