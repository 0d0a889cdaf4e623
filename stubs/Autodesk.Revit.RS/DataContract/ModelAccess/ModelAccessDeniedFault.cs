// Stand-in for the cloud model server's client-server library: the fault detail of a server's answer that the user may not access the model.
using System.Runtime.Serialization;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess
{
    [DataContract]
    public class ModelAccessDeniedFault
    {
    }
}
