// Stand-in for the model server's client-server library: the fault detail of a server's answer that the access token to the model's data expired.
using System.Runtime.Serialization;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.ModelAccess
{
    [DataContract]
    public class ModelDataAccessTokenExpiredFault
    {
    }
}
