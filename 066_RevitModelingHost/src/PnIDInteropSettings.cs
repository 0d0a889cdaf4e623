/*
 * Opens the settings dialog for a project document that is not a family, linked or read-only
 * document. The dialog is bound to a view model built from that document, and the view model
 * writes its values back to the document only when the dialog returns true.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using RevitModelingHost.ViewModels;
using RevitModelingHost.Views;

namespace RevitModelingHost
{
    /// <summary>The P&amp;ID settings command (ID_MEP_PNID_SETTINGS): the settings dialog of a project document; its OK saves them.</summary>
    public static class PnIDInteropSettings
    {
        public static void CanPnIdSettingsCommandExecute(object sender, CanExecuteEventArgs e)
        {
            Document doc = e.ActiveDocument;
            e.CanExecute = doc != null && !doc.IsFamilyDocument && !doc.IsLinked && !doc.IsReadOnly;
        }

        public static void PnIdSettingsCommandExecute(object sender, ExecutedEventArgs e)
        {
            Document doc = e.ActiveDocument;
            SettingsDialogViewModel viewModel = new SettingsDialogViewModel(doc);
            ShowDialog(doc, viewModel);
        }

        private static void ShowDialog(Document doc, SettingsDialogViewModel viewModel)
        {
            RevitPnIDModelerSettingsDialog dialog = new RevitPnIDModelerSettingsDialog();
            dialog.DataContext = viewModel;
            // ShowDialog blocks until the dialog closes. A false or null result, such as
            // cancelling or closing the window, leaves the document unchanged.
            if (dialog.ShowDialog() == true)
                viewModel.Save(doc);
        }
    }
}
