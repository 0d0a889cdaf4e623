// Stand-in for the host's API: the unit systems a document's units start from.
namespace Autodesk.Revit.DB
{
    public enum UnitSystem
    {
        Metric,
        Imperial,
    }
}
