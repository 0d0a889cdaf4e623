// Stand-in for the host CAD program: the view/sheet set button of its print and export dialogs, which asks the active server of the
// view sheet set UI service for the views and sheets to print; the selected views and sheets are the in-session set it starts with.
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.UI;

namespace Host
{
    public static class ViewSheetSetJob
    {
        /// <summary>Shows the server's dialog; the views it left to print are printed, the default set's if it left one, else the in-session ones.</summary>
        public static string Show(HostSession session)
        {
            var service = (SingleServerService)ExternalServiceRegistry.GetService(BuiltInExternalServices.ViewSheetSetUIService);
            if (!(service.GetServer(service.GetActiveServerId()) is IViewSheetSetUIServer server))
            {
                return "no view sheet set server";
            }
            var document = session.ActiveUIDocument.Document;
            var data = new ViewSheetSetUIData(document, session.UIApplication.MainWindowHandle);
            data.SetInSessionViewIds(session.ActiveUIDocument.Selection.GetElementIds().Where(id => document.GetElement(id) is View).ToList());
            session.Output.WriteLine($"host: asks {server.GetName()} for the views and sheets to print");
            if (!server.ShowDialog(document, data))
            {
                return "cancelled";
            }
            var views = document.GetElement(data.GetDefaultViewSheetSetId()) is ViewSheetSet set
                ? set.OrderedViewList : data.GetInSessionViewIds().Select(document.GetElement).OfType<View>().ToList();
            return "prints " + string.Join(", ", views.Select(v => v.Title));
        }
    }
}
