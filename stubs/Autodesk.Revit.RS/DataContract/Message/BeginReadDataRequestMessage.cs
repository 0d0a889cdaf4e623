// Stand-in for the cloud model server's client-server library: the request that begins a read of a model's data between two versions.
using System;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Message
{
    [Serializable]
    public class BeginReadDataRequestMessage
    {
        public ServiceModelSessionToken SessionToken { get; set; }

        public ModelVersion RequestedVersionFrom { get; set; }

        public ModelVersion RequestedVersionTo { get; set; }

        public ReadDataOption ReadOption { get; set; }
    }
}
