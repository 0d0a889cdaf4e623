// Stand-in for the cloud model server's client-server library: the answer to a commit with its data parts: the model's identity.
using System;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;

namespace Autodesk.C4R.Model.Common.ClientServer.DataContract.Message
{
    [Serializable]
    public class CommitWriteDataResponse
    {
        public ModelIdentity ModelIdentity { get; set; }
    }
}
