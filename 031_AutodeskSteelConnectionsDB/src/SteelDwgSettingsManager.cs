/*
 * Keeps one shared set of switches for steel drawing work, built once when the type is first used.
 * Its defaults come from debug-mode flags, and callers can change them later through the setters.
 */
using Autodesk.SteelConnectionsDB.Utils;

namespace Autodesk.SteelConnectionsDB
{
    class SteelDwgSettingsManager
    {
        internal static SteelDwgSettingsManager Instance => _Instance;
        
        private static SteelDwgSettingsManager _Instance = new SteelDwgSettingsManager();

        /// <summary>
        /// Defaults are drawing on, audit off, error messages off, and out-of-process delayed
        /// calculation on. Each named debug flag flips exactly one of these.
        /// </summary>
        private SteelDwgSettingsManager()
        {
            DrawCADEntities = true;
            EnableAudit = false;
            EnableErrorMessages = false;

            if (ApplicationUtilities.IsDebugModeEnabled("SteelConnectionsDisableWorkerProcess"))
            {
                UsingOutOfProcessMechanismForDelayedCalculation = false;
            }
            else
            {
                UsingOutOfProcessMechanismForDelayedCalculation = true;
            }

            if (ApplicationUtilities.IsDebugModeEnabled("SteelConnectionsEnableAudit"))
            {
                EnableAudit = true;
            }

            if (ApplicationUtilities.IsDebugModeEnabled("SteelConnectionsEnableErrorMessages"))
            {
                EnableErrorMessages = true;
            }
        }

        internal bool DrawCADEntities { get; set; }
        internal bool EnableAudit { get; set; }
        /// <summary>
        /// The constructor never sets this, so it starts false.
        /// </summary>
        internal bool RegenUsingAModeler { get; set; }
        internal bool EnableErrorMessages { get; set; }
        internal bool UsingOutOfProcessMechanismForDelayedCalculation { get; set; }

    }
}
