// Stand-in for the cloud model server's client library: where the local proactive cache keeps a model's stream files.
using System;
using System.IO;

namespace Autodesk.Revit.RS.Common.Client.Helper
{
    public static class PACHelper
    {
        /// <summary>The model's folder under its project's folder of the cache: one sub-folder a version episode.</summary>
        public static string GetPACCacheDir(string localProjectPath, Guid modelGuid) => Path.Combine(localProjectPath, modelGuid.ToString());
    }
}
