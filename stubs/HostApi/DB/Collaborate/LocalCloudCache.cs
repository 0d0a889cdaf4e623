// Stand-in for the host's API: the host's cache of local copies of linked cloud models, one file a model.
using System;
using System.IO;

namespace Autodesk.Revit.DB.Collaborate
{
    public static class LocalCloudCache
    {
        public static string getDefaultRootPath() => CloudCentralModels.CacheFolder;

        public static void prepareForLinkedModelAddition(Guid projectGuid, Guid modelGuid) =>
            Directory.CreateDirectory(Path.Combine(CloudCentralModels.CacheFolder, projectGuid.ToString()));

        public static string getLinkedModel(Guid projectGuid, Guid modelGuid) =>
            Path.Combine(CloudCentralModels.CacheFolder, projectGuid.ToString(), modelGuid + ".rvt");
    }
}
