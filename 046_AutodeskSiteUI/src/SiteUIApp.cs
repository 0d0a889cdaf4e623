using Autodesk.Revit.UI;
using Autodesk.SiteUI.Handlers;
using Autodesk.SiteUI.ADP;

namespace Autodesk.SiteUI
{
    public class SiteUIApp : IExternalApplication
    {
        /// <summary>
        /// Handle application OnStartup event for plugin load
        /// </summary>
        /// 
        public Result OnStartup(UIControlledApplication uiApp)
        {
            // The handler must bind its command during startup. Without this the command is never
            // routed to this add-in.
            m_booleanPerturbationHanlder.Register(uiApp);
            // This must run before any waypoint is sent, or collectADPData silently drops the
            // data.
            ADPDataCollector.Instance.setApplication(uiApp);

            return Result.Succeeded;
        }

        /// <summary>
        /// Handle application OnShutdown event for plugin unload
        /// </summary>
        /// 
        public Result OnShutdown(UIControlledApplication uiApp)
        {
            m_booleanPerturbationHanlder.Unregister(uiApp);

            return Result.Succeeded;
        }

        /// <summary>
        /// The same instance registers and unregisters, because it holds the command id it bound.
        /// </summary>
        private BaseCommandHandler m_booleanPerturbationHanlder = new BooleanPerturbationHandler();
    }
}
