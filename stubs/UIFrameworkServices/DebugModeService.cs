// Stand-in for the host's UI framework services: the debug modes the host was started with (the start's --debug).
namespace UIFrameworkServices
{
    public static class DebugModeService
    {
        public static bool isDebugModeEnabled(string debugMode) => Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet(debugMode);
    }
}
