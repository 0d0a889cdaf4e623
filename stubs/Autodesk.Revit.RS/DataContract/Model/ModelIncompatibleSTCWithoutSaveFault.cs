// Stand-in for the cloud model server's client-server library: the fault detail of a server's answer that the model can't be synchronized without a save first.
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Model
{
    [DataContract]
    public class ModelIncompatibleSTCWithoutSaveFault
    {
    }
}
