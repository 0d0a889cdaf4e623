// Stand-in for the model server's client-server library: a server's model service on this machine, serving the files of its root folder.
using System;
using System.IO;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Message;
using Autodesk.Social.Services.Files.ServiceContracts.Client.Internals;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.ServiceContract.Model
{
    public class FolderModelService : IModelService
    {
        private readonly string mRootFolder;

        public FolderModelService(string rootFolder)
        {
            mRootFolder = Path.GetFullPath(rootFolder);
        }

        public FileDownloadMessageStream DownloadFileUsingRelativePathName(FileDownloadRequestMessage message)
        {
            string path = Path.GetFullPath(Path.Combine(mRootFolder, message.RelativePathName));
            if (!path.StartsWith(mRootFolder + Path.DirectorySeparatorChar))
                throw new UnauthorizedAccessException(message.RelativePathName);
            return new FileDownloadMessageStream(File.OpenRead(path));
        }
    }
}
