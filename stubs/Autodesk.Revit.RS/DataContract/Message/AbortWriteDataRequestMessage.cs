// Stand-in for the cloud model server's client-server library: the request that aborts a begun write.
using System;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Message
{
    [Serializable]
    public class AbortWriteDataRequestMessage
    {
        public ServiceModelSessionToken SessionToken { get; set; }

        public ModelDataAccessToken DataAccessToken { get; set; }
    }
}
