using System.IO;

namespace Autodesk.RevitExtractor
{
    /// <summary>
    /// The folders of a translation: the root that holds the model (the index.json folder when the model is in it),
    /// and a copy of it for each extra client process.
    /// </summary>
    public static class FileSystem
    {
        public static string GetFileExtension(string path)
        {
            return Path.GetExtension(path ?? string.Empty);
        }

        /// <summary>
        /// Empties the folder, making it when missing.
        /// </summary>
        public static void CleanDir(string folder)
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, recursive: true);
            }
            Directory.CreateDirectory(folder);
        }

        public static string GetRootTranslationFolder(string rvtFilePath, string indexJsonFilePath)
        {
            var rvtFolder = Path.GetDirectoryName(Path.GetFullPath(rvtFilePath));
            if (string.IsNullOrEmpty(indexJsonFilePath))
            {
                return rvtFolder;
            }
            var indexFolder = Path.GetDirectoryName(Path.GetFullPath(indexJsonFilePath));
            return (rvtFolder + Path.DirectorySeparatorChar).StartsWith(indexFolder + Path.DirectorySeparatorChar) ? indexFolder : rvtFolder;
        }

        /// <summary>
        /// Process 0 works in the root itself; process N in a copy beside it.
        /// </summary>
        public static string GetProcessRootFolder(string rootFolder, int processNum)
        {
            return processNum == 0 ? rootFolder : rootFolder.TrimEnd('\\', '/') + "_" + processNum;
        }
    }
}
