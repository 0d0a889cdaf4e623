// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Geometry.Matrix2d, with the members its callers use.
namespace Autodesk.AdvanceSteel.Geometry
{
    public partial class Matrix2d
    {
    }
}
