// Stand-in for the host's API: the command links of a task dialog.
namespace Autodesk.Revit.UI
{
    public enum TaskDialogCommandLinkId
    {
        CommandLink1 = 1001,
        CommandLink2 = 1002,
        CommandLink3 = 1003,
        CommandLink4 = 1004,
    }
}
