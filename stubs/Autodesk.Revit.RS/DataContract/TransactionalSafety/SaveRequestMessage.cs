// Stand-in for the cloud model server's client-server library: the request that begins a save of a whole model.
using System;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.TransactionalSafety
{
    [Serializable]
    public class SaveRequestMessage
    {
        public ServiceModelSessionToken SessionToken { get; set; }

        public VersionNumber TargetVersion { get; set; }

        public bool FirstPassForCreateNewCentral { get; set; }
    }
}
