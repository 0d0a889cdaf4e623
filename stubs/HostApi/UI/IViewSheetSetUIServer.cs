// Stand-in for the host's API: the server of the host's view sheet set UI service, which shows the dialog to pick the views and sheets to print or export.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.Revit.UI
{
    public interface IViewSheetSetUIServer : IExternalServer
    {
        /// <summary>Shows the dialog; true when the user picked a set.</summary>
        bool ShowDialog(Document document, ViewSheetSetUIData data);
    }
}
