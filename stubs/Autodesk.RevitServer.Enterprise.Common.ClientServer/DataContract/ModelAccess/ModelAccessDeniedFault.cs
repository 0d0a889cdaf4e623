// Stand-in for the model server's client-server library: the fault detail of a server's answer that access to the model is denied.
using System.Runtime.Serialization;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.ModelAccess
{
    [DataContract]
    public class ModelAccessDeniedFault
    {
    }
}
