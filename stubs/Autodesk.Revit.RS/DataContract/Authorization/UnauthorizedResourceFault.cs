// Stand-in for the cloud model server's client-server library: the fault detail of a server's answer that the user may not use the resource.
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Authorization
{
    [DataContract]
    public class UnauthorizedResourceFault
    {
    }
}
