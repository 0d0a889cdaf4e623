/*
 * A Revit external application that, at startup, registers a single schedule properties-editor
 * server with the built-in custom-field edit-properties service. It also binds the Revit command
 * looked up by id, so invoking that command opens the line-drawing dialog on the active document.
 * Shutdown does nothing.
 */
using Autodesk.Revit.DB.ExternalService;
using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using DrawLines;

namespace BendingDetailsUI
{
    public class BendingDetailsUIApp : IExternalApplication
    {
        /// <summary>
        /// Held in a field so that one server instance is created with the application and
        /// registered at startup.
        /// </summary>
        readonly BendingDetailsScheduleEditPropertiesServer m_BBDSchedulePropertiesServer = new BendingDetailsScheduleEditPropertiesServer();

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication application)
        {
            ExternalService service = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.CustomFieldEditPropertiesService);
            // If the service is unavailable, no server is registered, but the command binding
            // below is still set up.
            if (service != null)
            {
                service.AddServer(m_BBDSchedulePropertiesServer);
            }


            // Register command event handler 
            RevitCommandId commandId = RevitCommandId.LookupCommandId("ID_DEBUG_DRAW_LINES");
            AddInCommandBinding addInCommandBinding = application.CreateAddInCommandBinding(commandId);
            addInCommandBinding.Executed += drawLinesEvent;

            return Result.Succeeded;

        }
        /// <summary>
        /// Runs whenever the bound command executes, opening a modal dialog on the event's active
        /// document.
        /// </summary>
        private void drawLinesEvent(object sender, ExecutedEventArgs arg)
        {
            var dlg = new DrawLinesDlg(arg.ActiveDocument);
            dlg.ShowDialog();
        }
    }
}
