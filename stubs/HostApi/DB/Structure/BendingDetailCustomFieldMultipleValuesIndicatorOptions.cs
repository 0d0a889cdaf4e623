// Stand-in for the host's API: what a bending detail shows for a dimension that varies over the bars.
namespace Autodesk.Revit.DB.Structure
{
    public enum BendingDetailCustomFieldMultipleValuesIndicatorOptions
    {
        Indicate,
        CalculateMinMax,
    }
}
