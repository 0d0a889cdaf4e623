// Stand-in for the cloud model server's client-server library: the answer to a begun read: its token, whether conflicts may exist, and the data parts by version.
using System;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Message
{
    [Serializable]
    public class BeginReadDataResponseMessage
    {
        public ModelDataAccessToken DataAccessToken { get; set; }

        public bool PossibleConflictsExist { get; set; }

        public ModelDataResourceMap ModelDataResourceMap { get; set; }
    }
}
