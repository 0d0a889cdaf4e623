// Stand-in for the cloud model server's client-server library: the request that commits a write of a model's data as a new version.
using System;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Message
{
    [Serializable]
    public class CommitWriteDataRequestMessage
    {
        public ServiceModelSessionToken SessionToken { get; set; }

        public ModelDataAccessToken DataAccessToken { get; set; }

        public ModelVersion LocalNewModelVersion { get; set; }

        public string Comment { get; set; }

        public bool EnableCloudWorksharing { get; set; }

        public string FolderId { get; set; }

        public string ModelName { get; set; }
    }
}
