// Stand-in for the host's API: which side of a bend a bending detail measures its angle on.
namespace Autodesk.Revit.DB.Structure
{
    public enum BendingDetailAngularDimensionsMeasurementOptions
    {
        Inside,
        Outside,
    }
}
