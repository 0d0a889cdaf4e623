// Stand-in for the host's API: which angles a bending detail dimensions.
namespace Autodesk.Revit.DB.Structure
{
    public enum BendingDetailAngularDimensionsDisplayOptions
    {
        AnglesOtherDifferent,
        AllAngles,
    }
}
