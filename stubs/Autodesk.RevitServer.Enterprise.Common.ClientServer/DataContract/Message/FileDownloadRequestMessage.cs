// Stand-in for the model server's client-server library: a request to download one file by its path relative to the server's root.
using System;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.SessionToken;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Message
{
    [Serializable]
    public class FileDownloadRequestMessage : ModelSessionTokenRequestMessage
    {
        public FileDownloadRequestMessage(ServiceSessionToken sessionToken, EpisodeGuid episodeGuid, string relativePathName)
            : base(sessionToken)
        {
            EpisodeGuid = episodeGuid;
            RelativePathName = relativePathName;
        }

        public EpisodeGuid EpisodeGuid { get; private set; }

        public string RelativePathName { get; private set; }
    }
}
