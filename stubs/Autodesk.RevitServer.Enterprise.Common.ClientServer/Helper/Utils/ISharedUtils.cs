// Stand-in for the model server's client-server library: file and folder helpers that the server's parts share.
using System.IO;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Utils
{
    public interface ISharedUtils
    {
        IModelPathUtils ModelPathUtils { get; }

        string GetModelPermissionsFolderName();

        FileStream openFileWithRetry(string filePath, bool bReadOnly);

        FileStream openOrCreateFileWithRetry(string filePath, bool bReadOnly);

        bool deleteFileWithRetry(string filePath, int retryCount, int retryIntervalMilliseconds);

        void createFolder(string folderPath);

        void dumpFolder(string folderPath, bool bKeepFolder);
    }
}
