// Stand-in for the host's API: makes a local file from a cloud central model, stamped with the central's latest
// version and episode (key=value lines, as BasicFileInfo reads them).
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Collaborate;

namespace Autodesk.Revit
{
    public static class RelatedFileUtils
    {
        public static RelatedFileResult CreateRelatedFile(ModelPath centralPath, FilePath localPath, bool overwrite, RelatedFileType fileType)
        {
            if (!CloudCentralModels.Latest.TryGetValue(centralPath.GetModelGUID(), out var latest) || (!overwrite && File.Exists(localPath.LocalPath)))
            {
                return RelatedFileResult.Failure;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(localPath.LocalPath));
            File.WriteAllLines(localPath.LocalPath, new[]
            {
                "modelIdentity=" + centralPath.GetModelGUID(),
                "latestCentralVersion=" + latest.Version,
                "latestCentralEpisode=" + latest.Episode,
                "central=" + ModelPathUtils.ConvertModelPathToUserVisiblePath(centralPath),
            });
            return RelatedFileResult.Success;
        }

        /// <summary>Makes a file of a past version of a cloud central model (a version the central has reached), stamped like a local file.</summary>
        public static RelatedFileResult CreateFileFromCloudVersion(ModelPath cloudPath, ModelPath filePath, bool overwrite, RelatedFileType fileType, int version)
        {
            var path = ModelPathUtils.ConvertModelPathToUserVisiblePath(filePath);
            if (!CloudCentralModels.Latest.TryGetValue(cloudPath.GetModelGUID(), out var latest) || version < 1 || version > latest.Version
                || (!overwrite && File.Exists(path)))
            {
                return RelatedFileResult.Failure;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, new[]
            {
                "modelIdentity=" + cloudPath.GetModelGUID(),
                "latestCentralVersion=" + version,
                "central=" + ModelPathUtils.ConvertModelPathToUserVisiblePath(cloudPath),
            });
            return RelatedFileResult.Success;
        }
    }
}
