// Stand-in for the host's API: the bend data of a bar (diameters, hooks, cranks); made only by the host's rebar geometry engine.
namespace Autodesk.Revit.DB.Structure
{
    public class RebarBendData
    {
        internal RebarBendData() { }
    }
}
