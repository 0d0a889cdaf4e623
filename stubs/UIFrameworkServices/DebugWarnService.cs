// Stand-in for the host's UI framework services: a warning for the host's own developers, posted as the host's debug warnings are.
namespace UIFrameworkServices
{
    public static class DebugWarnService
    {
        public static void warn(string message, string owner, string date) =>
            Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(message, owner, date);
    }
}
