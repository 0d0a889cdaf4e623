// Stand-in for the cloud model server's client-server library: the fault detail of a server's answer that the model was rolled back past the local copy.
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [DataContract]
    public class ModelIncompatibleRollbackFault
    {
    }
}
