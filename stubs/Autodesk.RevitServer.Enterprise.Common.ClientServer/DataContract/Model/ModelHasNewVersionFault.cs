// Stand-in for the model server's client-server library: the fault detail of a server's answer that the model has a newer version.
using System.Runtime.Serialization;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model
{
    [DataContract]
    public class ModelHasNewVersionFault
    {
    }
}
