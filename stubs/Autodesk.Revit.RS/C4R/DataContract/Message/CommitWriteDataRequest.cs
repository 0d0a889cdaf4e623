// Stand-in for the cloud model server's client-server library: the request that commits a write together with the data parts it wrote.
using System;
using System.Collections.Generic;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;

namespace Autodesk.C4R.Model.Common.ClientServer.DataContract.Message
{
    [Serializable]
    public class CommitWriteDataRequest
    {
        public ServiceModelSessionToken SessionToken { get; set; }

        public ModelDataAccessToken DataAccessToken { get; set; }

        public ModelVersion LocalNewModelVersion { get; set; }

        public string Comment { get; set; }

        public IList<ModelDataResource> Resources { get; set; }

        public bool EnableCloudWorksharing { get; set; }

        public string FolderId { get; set; }

        public string ModelName { get; set; }
    }
}
