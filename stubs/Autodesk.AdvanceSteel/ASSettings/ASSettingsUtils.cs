// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ASSettings.ASSettingsUtils, with the members its callers use.
namespace Autodesk.AdvanceSteel.ASSettings
{
    public partial class ASSettingsUtils
    {
        public static dynamic ASSettingsPath_MachineEnvironment { get; set; }
        public static string DefaultSQLServerLocalDbInstanceName { get; set; }
    }
}
