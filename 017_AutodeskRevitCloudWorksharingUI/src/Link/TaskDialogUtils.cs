using Autodesk.Revit.UI;

namespace Autodesk.Revit.CloudWorksharing.UI.Link;

/// <summary>
/// This is a utility class for task dialog to simplify behaviors implementation in A360ResourceUIServer or A360ResourceUIServerExceptionUtils class.
/// </summary>
internal static class TaskDialogUtils
{
    /// <summary>
    /// Shows a modal dialog and returns the clicked button. Cancellation is allowed, so Escape or
    /// the close box returns Cancel even when only Ok or Close is offered. TitleAutoPrefix is off,
    /// so the title appears exactly as passed.
    /// </summary>
    public static TaskDialogResult showTaskDialog (String title, String instruction, String content, TaskDialogCommonButtons commonButton, TaskDialogResult defButton)
    {
        TaskDialog dialog = new TaskDialog(title);
        dialog.MainInstruction = instruction;
        dialog.MainContent = content;
        dialog.AllowCancellation = true;
        dialog.CommonButtons = commonButton;
        dialog.DefaultButton = defButton;
        dialog.TitleAutoPrefix = false;
        return dialog.Show();
    }
}
