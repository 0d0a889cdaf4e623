// Stand-in for the cloud model server's client-server library: the request that begins a read of a model's data between two timeline versions.
using System;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Message
{
    [Serializable]
    public class BeginReadDataAtVersionRequestMessage
    {
        public ServiceModelSessionToken SessionToken { get; set; }

        public ModelVersion RequestedTimelineVersionFrom { get; set; }

        public ModelVersion RequestedTimelineVersionTo { get; set; }

        public ReadDataOption ReadOption { get; set; }
    }
}
