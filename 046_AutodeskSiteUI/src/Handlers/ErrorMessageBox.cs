using Autodesk.Revit.UI;

namespace Autodesk.SiteUI.Handlers
{
    /// <summary>
    /// Communicate with the host app (Revit)
    /// </summary>
    public static class ErrorMessageBox
    {
        /// <summary>
        /// Display error to user in a taskdialog
        /// </summary>
        public static void Show(string errorMessage)
        {
            // We show warning messages in a task dialog.
            TaskDialog td = new TaskDialog(global::SiteUI.Properties.Resources1.String_Revit);
            td.MainInstruction = errorMessage;
            // The title shows only the resource string, with no automatic prefix.
            td.TitleAutoPrefix = false;
            td.Show();
        }
    }
}
