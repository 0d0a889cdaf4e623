// Stand-in for the cloud model server's client-server library: the fault detail of a server's answer that the model does not exist.
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [DataContract]
    public class ModelMissingFault
    {
    }
}
