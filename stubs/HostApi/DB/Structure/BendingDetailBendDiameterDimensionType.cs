// Stand-in for the host's API: how a bending detail dimensions bends.
namespace Autodesk.Revit.DB.Structure
{
    public enum BendingDetailBendDiameterDimensionType
    {
        Radial,
        Diameter,
    }
}
