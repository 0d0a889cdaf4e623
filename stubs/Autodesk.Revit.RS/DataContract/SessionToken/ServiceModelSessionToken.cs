// Stand-in for the cloud model server's client-server library: the session token of one user's call about one model.
using System;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;

namespace Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken
{
    [Serializable]
    public class ServiceModelSessionToken : ServiceSessionToken
    {
        public ServiceModelSessionToken(ModelIdentity modelIdentity, string userName, string ssoUserName, string ssoAccessToken, string clientMachineName,
            string operationGUID, string productInformation, string sessionGUID, string projectGUID)
            : base(userName, ssoUserName, ssoAccessToken, clientMachineName, operationGUID, productInformation, sessionGUID, projectGUID)
        {
            ModelIdentity = modelIdentity;
        }

        public ModelIdentity ModelIdentity { get; set; }

        public ModelLocation ModelLocation { get; set; }

        public string ModelVersionUrn { get; set; }

        public override string ToString()
        {
            return base.ToString() + string.Format(", Model: {0}, Region: {1}", ModelIdentity?.IdentityGUID, ModelLocation?.Region);
        }
    }
}
