// Stand-in for the cloud model server's client-server library: the session token of one user's call to a service.
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken
{
    [Serializable]
    public class ServiceSessionToken
    {
        public ServiceSessionToken(string userName, string ssoUserName, string ssoAccessToken, string clientMachineName, string operationGUID,
            string productInformation, string sessionGUID, string projectGUID)
        {
            UserName = userName;
            SSO_UserName = ssoUserName;
            SSOAccessToken = ssoAccessToken;
            ClientMachineName = clientMachineName;
            OperationGUID = operationGUID;
            ProductInformation = productInformation;
            SessionGUID = sessionGUID;
            ProjectGUID = projectGUID;
        }

        public string UserName { get; set; }

        public string SSO_UserName { get; set; }

        public string SSOAccessToken { get; set; }

        public string ClientMachineName { get; set; }

        public string OperationGUID { get; set; }

        public string ProductInformation { get; set; }

        public string SessionGUID { get; set; }

        public string ProjectGUID { get; set; }

        public override string ToString()
        {
            return string.Format("User: {0}, Machine: {1}, Operation: {2}, Project: {3}", UserName, ClientMachineName, OperationGUID, ProjectGUID);
        }
    }
}
