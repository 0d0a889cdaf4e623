// Stand-in for the host's API: whether bar geometry handed to the host is valid.
namespace Autodesk.Revit.DB.Structure
{
    public enum RebarFreeFormValidationResult
    {
        Success,
        NoCurves,
        CurvesNotContinuous,
        ZeroLengthCurve,
    }
}
