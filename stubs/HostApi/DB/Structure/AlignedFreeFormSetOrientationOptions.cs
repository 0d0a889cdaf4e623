// Stand-in for the host's API: how the bars of an aligned free-form set are oriented.
namespace Autodesk.Revit.DB.Structure
{
    public enum AlignedFreeFormSetOrientationOptions
    {
        UseAlignedFreeForm_SetOrientationToPath,
        UseAlignedFreeForm_AlignOrientationToWorldElevation,
        UseAlignedFreeForm_AlignOrientationToMagneticNorth,
    }
}
