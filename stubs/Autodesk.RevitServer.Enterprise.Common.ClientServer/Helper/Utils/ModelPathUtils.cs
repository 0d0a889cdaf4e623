// Stand-in for the model server's client-server library: a model's folders under the server's root folder, which the
// setting ServerRootDir (the application's configuration) names; else the temp folder's ServerRootDir.
using System.Configuration;
using System.IO;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Utils
{
    public class ModelPathUtils : IModelPathUtils, IPermissionPathUtils
    {
        public static ModelPathUtils Instance { get; } = new ModelPathUtils();

        /// <summary>Stand-in plumbing: the server's root folder.</summary>
        public string RootFolder { get; set; } = ConfigurationManager.AppSettings["ServerRootDir"] ?? Path.Combine(Path.GetTempPath(), "ServerRootDir");

        public string GetModelStoragePathUsingModelPath(string modelPath)
        {
            return Path.Combine(RootFolder, modelPath.TrimStart('/', '\\'));
        }

        public string GetModelDataPathUsingModelPath(string modelPath)
        {
            return Path.Combine(GetModelStoragePathUsingModelPath(modelPath), "Data");
        }

        public string GetModelPermissionsPathUsingModelPath(string modelPath)
        {
            return Path.Combine(GetModelStoragePathUsingModelPath(modelPath), "Permissions");
        }

        public string GetModelMirroredPermissionsPathUsingModelPath(string modelPath)
        {
            return Path.Combine(GetModelStoragePathUsingModelPath(modelPath), "MirroredPermissions");
        }
    }
}
