/*
 * Shows modal warning dialogs in the host, each with a warning icon and only an OK button, and
 * returns the dialog's result to the caller.
 */
using Autodesk.Revit.UI;

namespace UserInterfaceUtility.Controller
{
    /// <summary>
    /// Warnings shown in the host's task dialogs.
    /// </summary>
    public static class UIHelperFunctions
    {
        public static TaskDialogResult ShowMsgWarning(string message, string title)
        {
            TaskDialog dialog = new TaskDialog(title);
            dialog.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
            dialog.MainInstruction = message;
            dialog.CommonButtons = TaskDialogCommonButtons.Ok;
            return dialog.Show();
        }

        /// <summary>
        /// Takes the title first, unlike ShowMsgWarning, and puts subMessage as body text below the
        /// main instruction.
        /// </summary>
        public static TaskDialogResult postWarning(string title, string message, string subMessage)
        {
            TaskDialog dialog = new TaskDialog(title);
            dialog.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
            dialog.MainInstruction = message;
            dialog.MainContent = subMessage;
            dialog.CommonButtons = TaskDialogCommonButtons.Ok;
            return dialog.Show();
        }
    }
}
