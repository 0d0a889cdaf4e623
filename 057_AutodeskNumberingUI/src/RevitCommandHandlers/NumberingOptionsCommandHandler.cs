/*
 * Handles the numbering options command by opening the numbering dialog for the active document.
 * The command is enabled only for an active project document that is neither read-only nor
 * modifiable. Any exception while creating or showing the dialog is turned into an error message
 * box. The finally block closes the dialog if it is still visible.
 */
using Autodesk.NumberingUI.GUI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NumberingUI.Properties;
using NumberingUI.RevitCommandHandlers;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.NumberingUI.RevitCommandHandlers
{
    public class NumberingOptionsCommandHandler : RevitCommandHandler
    {
        public static readonly string REVIT_COMMAND_ID = "ID_NUMBERING_OPTIONS";

        public NumberingOptionsCommandHandler() : base(REVIT_COMMAND_ID)
        {
        }

        protected override bool CanExecuteCommand(UIApplication uiApp)
        {
            if (uiApp.ActiveUIDocument != null)
            {
                Document doc = uiApp.ActiveUIDocument.Document;

                // A Revit document is modifiable while a transaction is open, so the command stays
                // disabled during one.
                return (!doc.IsFamilyDocument && !doc.IsReadOnly && !doc.IsModifiable);
            }
            return false;
        }

        protected override void ExecuteCommand(UIApplication uiApp)
        {
            if (uiApp == null) return;
            if (uiApp.ActiveUIDocument == null) return;
            var doc = uiApp.ActiveUIDocument.Document;
            if (doc == null) return;

            NumberingDialog numberingOptionsDialog = null;
            try
            {
                numberingOptionsDialog = new NumberingDialog(uiApp, uiApp.ActiveUIDocument.Document, null);

                numberingOptionsDialog.ShowDialog();
            }
            catch
            {
                ErrorMessageBox.Show(Resource1.String_ErrorOpeningDialog);
            }
            finally
            {
                // Closes the dialog only when it is still visible; this covers both the exception
                // path and a normal return.
                if (numberingOptionsDialog != null)
                {
                    if (numberingOptionsDialog.IsVisible)
                    {
                        numberingOptionsDialog.Close();
                    }
                }
            }
        }
    }
}
