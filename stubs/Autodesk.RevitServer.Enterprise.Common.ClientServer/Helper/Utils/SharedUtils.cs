// Stand-in for the model server's client-server library: file and folder helpers; a file held by another request is retried, a missing one is not.
using System.IO;
using System.Threading;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Utils
{
    /// <summary>
    /// Opens files with up to 20 tries 100 ms apart, retrying only on an IOException that is not a
    /// missing file or folder and giving null once they run out; deletes a file with the caller's
    /// own retry count and interval, and empties or removes folders.
    /// </summary>
    public class SharedUtils : ISharedUtils
    {
        private const int RetryCount = 20;
        private const int RetryIntervalMilliseconds = 100;

        public IModelPathUtils ModelPathUtils
        {
            get { return Utils.ModelPathUtils.Instance; }
        }

        public string GetModelPermissionsFolderName()
        {
            return "Permissions";
        }

        public FileStream openFileWithRetry(string filePath, bool bReadOnly)
        {
            return open(filePath, FileMode.Open, bReadOnly);
        }

        public FileStream openOrCreateFileWithRetry(string filePath, bool bReadOnly)
        {
            return open(filePath, FileMode.OpenOrCreate, bReadOnly);
        }

        private static FileStream open(string filePath, FileMode mode, bool bReadOnly)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return bReadOnly
                        ? new FileStream(filePath, mode, FileAccess.Read, FileShare.Read)
                        : new FileStream(filePath, mode, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException e) when (!(e is FileNotFoundException) && !(e is DirectoryNotFoundException))
                {
                    if (attempt >= RetryCount)
                        return null;
                    Thread.Sleep(RetryIntervalMilliseconds);
                }
            }
        }

        public bool deleteFileWithRetry(string filePath, int retryCount, int retryIntervalMilliseconds)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    File.Delete(filePath);
                    return true;
                }
                catch (IOException)
                {
                    if (attempt >= retryCount)
                        return false;
                    Thread.Sleep(retryIntervalMilliseconds);
                }
            }
        }

        public void createFolder(string folderPath)
        {
            Directory.CreateDirectory(folderPath);
        }

        public void dumpFolder(string folderPath, bool bKeepFolder)
        {
            if (!Directory.Exists(folderPath))
                return;
            if (!bKeepFolder)
            {
                Directory.Delete(folderPath, true);
                return;
            }
            foreach (string file in Directory.GetFiles(folderPath))
                File.Delete(file);
            foreach (string folder in Directory.GetDirectories(folderPath))
                Directory.Delete(folder, true);
        }
    }
}
