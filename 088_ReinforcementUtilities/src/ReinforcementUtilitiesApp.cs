/*
 * On startup, hands one shared RebarInterfaceImpl to ReinforcementUtils, so rebar split requests
 * reach SplitRebarUtils; shutdown does nothing and reports success.
 */
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB;

namespace ReinforcementUtilities
{
    public class ReinforcementUtilitiesApp : IExternalDBApplication
    {
        public ExternalDBApplicationResult OnShutdown(Autodesk.Revit.ApplicationServices.ControlledApplication application)
        {
            return ExternalDBApplicationResult.Succeeded;
        }
        /// <summary>
        /// Static, so one instance serves the whole session.
        /// </summary>
        private static RebarInterfaceImpl rebarInterface = new RebarInterfaceImpl();

        public ExternalDBApplicationResult OnStartup(Autodesk.Revit.ApplicationServices.ControlledApplication application)
        {
            ReinforcementUtils.InitializeRebarInterface(rebarInterface);
            return ExternalDBApplicationResult.Succeeded;
        }
    }
}
