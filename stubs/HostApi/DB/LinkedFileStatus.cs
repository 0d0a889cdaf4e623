// Stand-in for the host's API: the state of a linked file.
namespace Autodesk.Revit.DB
{
    public enum LinkedFileStatus
    {
        Undefined,
        LoadedSuccessfully,
        Unloaded,
        Missing,
        OpenErrOther,
    }
}
