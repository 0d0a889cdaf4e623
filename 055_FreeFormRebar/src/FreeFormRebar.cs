/*
 * Registers the two rebar servers with a Revit external service at startup; shutdown does nothing
 * and reports success.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;

namespace FreeFormRebar {
    public class FreeFormRebar : IExternalDBApplication {
        private readonly LongitudinalReinfServer m_LongitudinalServer = new();
        private readonly RebarTransversalServer m_TransversalServer = new();

        public ExternalDBApplicationResult OnShutdown(ControlledApplication application) {
            return ExternalDBApplicationResult.Succeeded;
        }

        public ExternalDBApplicationResult OnStartup(ControlledApplication application) {
            // The service is found by the longitudinal server's id alone, and the transversal
            // server is added to that same service.
            var service = ExternalServiceRegistry.GetService(m_LongitudinalServer.GetServiceId());
            // If no service is registered under that id, neither server is added, yet startup
            // still reports success.
            if (service != null) {
                service.AddServer(m_LongitudinalServer);
                service.AddServer(m_TransversalServer);
            }

            return ExternalDBApplicationResult.Succeeded;
        }
    }
}
