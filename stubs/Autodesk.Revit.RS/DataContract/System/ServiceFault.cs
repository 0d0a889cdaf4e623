// Stand-in for the cloud model server's client-server library: the fault detail of a server's answer that the service failed inside.
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.System
{
    [DataContract]
    public class ServiceFault
    {
    }
}
