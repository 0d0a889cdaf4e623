// Stand-in for the steel settings library: the names of the settings paths and defaults.
namespace Autodesk.AdvanceSteel.ASSettings
{
    public static class ASSettingsUtils
    {
        public const string ASSettingsPath_MachineEnvironment = "Machine/Environment";
        public const string DefaultSQLServerLocalDbInstanceName = "ADVANCESTEEL";
    }
}
