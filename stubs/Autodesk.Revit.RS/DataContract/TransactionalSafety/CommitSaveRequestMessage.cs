// Stand-in for the cloud model server's client-server library: the request that commits a save of a whole model.
using System;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.TransactionalSafety
{
    [Serializable]
    public class CommitSaveRequestMessage
    {
        public ServiceModelSessionToken SessionToken { get; set; }

        public VersionNumber TargetVersion { get; set; }

        public string Comment { get; set; }

        public string FolderId { get; set; }

        public string ModelName { get; set; }

        public EpisodeGuid LatestEpisodeGuid { get; set; }

        public ModelDataAccessToken DataAccessToken { get; set; }

        public bool FirstPassForCreateNewCentral { get; set; }
    }
}
