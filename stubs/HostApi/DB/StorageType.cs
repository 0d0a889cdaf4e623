// Stand-in for the host's API: how a parameter's value is stored.
namespace Autodesk.Revit.DB
{
    public enum StorageType
    {
        None,
        Integer,
        Double,
        String,
        ElementId,
    }
}
