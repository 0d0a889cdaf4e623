// Stand-in for the host's API: host commands that an add-in may post, looked up by the id named after them.
namespace Autodesk.Revit.UI
{
    public enum PostableCommand
    {
        Open,
        Save,
        SaveAs,
        Close,
    }
}
