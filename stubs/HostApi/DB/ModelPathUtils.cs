// Stand-in for the host's API: helpers over model paths.
using System.Security.Cryptography;
using System.Text;

namespace Autodesk.Revit.DB
{
    public static class ModelPathUtils
    {
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.UserVisiblePath;

        public static ModelPath ConvertUserVisiblePathToModelPath(string path) => new ModelPath(path);

        public static ModelPath ConvertCloudGUIDsToCloudPath(string region, System.Guid projectGuid, System.Guid modelGuid) => new CloudPath(region, projectGuid, modelGuid);

        /// <summary>A hash of the document's path (SHA-256, hex), so the path itself is not reported; empty for an unsaved document.</summary>
        public static string HashDocumentPathName(Document document)
        {
            if (string.IsNullOrEmpty(document?.PathName))
            {
                return string.Empty;
            }
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(document.PathName));
                var text = new StringBuilder();
                foreach (var b in hash)
                {
                    text.Append(b.ToString("X2"));
                }
                return text.ToString();
            }
        }
    }
}
