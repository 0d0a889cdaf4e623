// Stand-in for the host's UI framework services: the product naming service (the maker's and the product's folder names, the release).
using Autodesk.Revit.ApplicationServices;

namespace UIFrameworkServices
{
    public static class AutoNameService
    {
        private static readonly Application s_application = new Application();

        /// <summary>The maker's folder name, under which the product keeps its user data.</summary>
        public static string getAutodesk() => "HostMaker";

        /// <summary>The product's name without its release, e.g. "Host stand-in".</summary>
        public static string getProductRootName() => s_application.VersionName.Replace(" " + s_application.VersionNumber, "");

        public static string getProductReleaseSubNumber() => s_application.SubVersionNumber;
    }
}
