/*
 * Shows a Revit task dialog with the given message as its main instruction, titled by a resource
 * string with no automatic title prefix.
 */
using Autodesk.Revit.UI;
using NumberingUI.Properties;

namespace Autodesk.NumberingUI.RevitCommandHandlers
{
    public static class ErrorMessageBox
    {
        public static void Show(string errorMessage)
        {
            TaskDialog errorDialog = new TaskDialog(Resource1.String_Revit);
            errorDialog.MainInstruction = errorMessage;
            errorDialog.TitleAutoPrefix = false;
            errorDialog.Show();
        }
    }
}
