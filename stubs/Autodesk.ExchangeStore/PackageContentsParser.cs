// Stand-in for the app-store library: the folders where bundles (folders with a PackageContents.xml) are installed,
// for all users and for the current user; each is the folder ApplicationPlugins under its parent.
using System;
using System.IO;

namespace Autodesk.ExchangeStore
{
    public static class PackageContentsParser
    {
        private const string BundleFolderName = "ApplicationPlugins";

        public static string GetDedicatedAllUserParentFolder() => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        public static string GetDedicatedAllUserFolder() => Path.Combine(GetDedicatedAllUserParentFolder(), BundleFolderName);

        public static string GetDedicatedCurrUserParentFolder() => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        public static string GetDedicatedCurrUserFolder() => Path.Combine(GetDedicatedCurrUserParentFolder(), BundleFolderName);
    }
}
