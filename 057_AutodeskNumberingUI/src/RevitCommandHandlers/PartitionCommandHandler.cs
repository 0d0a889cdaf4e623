/*
 * Runs the partition options command on the current selection. It keeps only the references that
 * Utilities accepts and, when any remain, shows the many-references partition dialog with both the
 * filtered list and the raw selection. The command is enabled for any active project document that
 * is not read-only. When the closed dialog reports ShouldBeRestarted, the whole command runs
 * again. Errors are turned into an error message box, and a window that is still visible is closed
 * in the finally block.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.NumberingUI.GUI;
using NumberingUI.Properties;
using NumberingUI.RevitCommandHandlers;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Autodesk.UI.Windows;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.NumberingUI.RevitCommandHandlers
{
    public class PartitionCommandHandler : RevitCommandHandler
    {
        private static readonly string REVIT_COMMAND_ID = "ID_NUMBERING_PARTITION_OPTIONS";

        public PartitionCommandHandler() : base(REVIT_COMMAND_ID)
        {
        }

        protected override bool CanExecuteCommand(UIApplication uiApp)
        {
            if (uiApp.ActiveUIDocument == null)
            {
                return false;
            }

            var doc = uiApp.ActiveUIDocument.Document;

            var test = (!doc.IsFamilyDocument && !doc.IsReadOnly);

            return test;
        }

        protected override void ExecuteCommand(UIApplication uiApp)
        {
            if (uiApp == null) return;
            if (uiApp.ActiveUIDocument == null) return;
            var doc = uiApp.ActiveUIDocument.Document;
            if (doc == null) return;

            ChildWindow? window = null;
            try
            {
                IList<NumberedReferenceInfo> filteredReferences = Utilities.GetFilteredReferencesInfos(doc, uiApp.ActiveUIDocument.Selection.GetReferences());
                // An empty filtered list ends the command with no dialog and no message.
                if (filteredReferences.Count == 0) return; // If the list is empty, we just return it.
                
                // We have some valid references
                window = new PartitionManyReferencesMPPOptionsDialog(uiApp.ActiveUIDocument.Document, uiApp, uiApp.MainWindowHandle,
                    Resource1.PartitionMPP_Title, filteredReferences, uiApp.ActiveUIDocument.Selection.GetReferences() );

                window.ShowDialog();

                // The script Should be restarted (the settings to partition a object have been edited), so start in again
                if (window is IDialog @dialog && dialog.ShouldBeRestarted)
                    ExecuteCommand(uiApp);
            }
            catch
            {
                ErrorMessageBox.Show(Resource1.String_ErrorOpeningDialog);
            }
            finally
            {
                // Closes the window only when it is still visible, whether the command ended
                // normally or through the catch.
                if (window != null)
                {
                    if (window.IsVisible)
                    {
                        window.Close();
                    }
                }
            }
        }
    }
}
