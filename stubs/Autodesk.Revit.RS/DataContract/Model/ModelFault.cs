// Stand-in for the cloud model server's client-server library: the fault detail of a server's answer that the model failed.
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [DataContract]
    public class ModelFault
    {
    }
}
