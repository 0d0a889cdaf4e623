// Stand-in for the cloud model server's client-server library: the fault detail of a server's answer that a new model's name breaks its naming rules.
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [DataContract]
    public class ModelNameBreaksConventionFault
    {
        /// <summary>The rules that the name breaks, as the server words them.</summary>
        [DataMember]
        public string Errors { get; set; }
    }
}
