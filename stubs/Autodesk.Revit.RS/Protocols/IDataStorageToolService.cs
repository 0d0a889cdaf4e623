// Stand-in for the cloud model server's client-server library: the data storage tool's service contract, whose operations name
// the session tokens of the tool's calls.
using System;
using System.ServiceModel;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;

namespace Autodesk.Revit.RS.Common.ClientServer.Protocols
{
    [ServiceContract]
    public interface IDataStorageToolService
    {
        [OperationContract]
        ModelDataResourceMap BeginReadData(ServiceModelSessionToken sessionToken, ModelVersion localModelVersion);

        [OperationContract]
        void EndReadData(ServiceModelSessionToken sessionToken, ModelDataAccessToken dataAccessToken, Guid clientModelGuid);

        [OperationContract]
        DataFormatVersion ModelDataFormatVersion(ServiceModelSessionToken sessionToken);
    }
}
