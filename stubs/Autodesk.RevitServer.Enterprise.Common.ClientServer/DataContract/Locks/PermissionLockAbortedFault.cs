// Stand-in for the model server's client-server library: the fault detail of a server's answer that a model's permissions lock was aborted.
using System.Runtime.Serialization;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Locks
{
    [DataContract]
    public class PermissionLockAbortedFault
    {
    }
}
