// Stand-in for the cloud model server's client-server library: the fault detail of a server's answer that the data access token has expired.
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess
{
    [DataContract]
    public class ModelDataAccessTokenExpiredFault
    {
    }
}
