// Stand-in for the host's API: the host's product naming service (its release name and build).
using Autodesk.Revit.ApplicationServices;

namespace DataStorageServices
{
    public static class AutoNameService
    {
        private static readonly Application s_application = new Application();

        public static string getProductReleaseName() => s_application.VersionName;

        public static string getVersionBuild() => s_application.VersionBuild;
    }
}
