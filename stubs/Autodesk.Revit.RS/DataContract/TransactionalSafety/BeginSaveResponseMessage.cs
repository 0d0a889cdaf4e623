// Stand-in for the cloud model server's client-server library: the answer to a begun save: its token.
using System;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.TransactionalSafety
{
    [Serializable]
    public class BeginSaveResponseMessage
    {
        public ModelDataAccessToken DataAccessToken { get; set; }
    }
}
