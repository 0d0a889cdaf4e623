// Stand-in for the cloud model server's client-server library: the fault detail of a server's answer that the user is not signed in.
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.Authorization
{
    [DataContract]
    public class UnauthenticatedUserFault
    {
    }
}
