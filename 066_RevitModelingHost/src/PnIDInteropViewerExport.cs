using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using PnIDModeler;
using PnIDModeler.ViewModels;

namespace RevitModelingHost
{
    /// <summary>The debug command ID_DEBUG_EXPORT_PNID_VIEWER: while the pane shows the drawing viewer, its snapshot is saved as the export command does.</summary>
    public static class PnIDInteropViewerExport
    {
        public static void CanPnIdViewerExportCommandExecute(object sender, CanExecuteEventArgs e)
        {
            e.CanExecute = ClientApp.ModelerViewModel?.CurrentPage is ViewerPanelViewModel;
        }

        public static void PnIdViewerExportCommandExecute(object sender, ExecutedEventArgs e)
        {
            string message = string.Empty;
            new ExportLMVImage().Execute(null, ref message, new ElementSet());
        }
    }
}
