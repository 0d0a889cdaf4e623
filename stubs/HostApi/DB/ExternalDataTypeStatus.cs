// Stand-in for the host's API: the state of the outside data behind a link type.
namespace Autodesk.Revit.DB
{
    public enum ExternalDataTypeStatus
    {
        None,
        Loaded,
        Unloaded,
        NotFound,
        Missing,
        ErrorOpening,
        Problem,
    }
}
