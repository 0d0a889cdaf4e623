// Stand-in for the model server's client-server library: the fault detail of a server's answer that the server is low on disk space.
using System.Runtime.Serialization;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.System
{
    [DataContract]
    public class ServerLowDiskSpaceFault
    {
    }
}
