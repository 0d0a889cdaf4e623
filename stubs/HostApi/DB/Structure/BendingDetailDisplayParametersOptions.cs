// Stand-in for the host's API: whether a bending detail shows its parameters' values or names.
namespace Autodesk.Revit.DB.Structure
{
    public enum BendingDetailDisplayParametersOptions
    {
        DisplayValue,
        DisplayName,
    }
}
