// Stand-in for the model server's client-server library: the session token of one user's call to the server.
using System;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.SessionToken
{
    [Serializable]
    public class ServiceSessionToken
    {
        public ServiceSessionToken(string userName, string ssoUserName, string machineName, string sessionId)
        {
            UserName = userName;
            SsoUserName = ssoUserName;
            MachineName = machineName;
            SessionId = sessionId;
        }

        public string UserName { get; private set; }

        public string SsoUserName { get; private set; }

        public string MachineName { get; private set; }

        public string SessionId { get; private set; }
    }
}
