// Stand-in for the host's API: the unit system of exported values.
namespace Autodesk.Revit.DB
{
    public enum DisplayUnit
    {
        IMPERIAL,
        METRIC,
    }
}
