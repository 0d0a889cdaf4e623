// Stand-in for the host's API: how the user closed a file selection dialog.
namespace Autodesk.Revit.UI
{
    public enum ItemSelectionDialogResult
    {
        Confirmed,
        Canceled,
        Failed,
    }
}
