// Stand-in for the model server's client-server library: a request message that carries a session token.
using System;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.SessionToken
{
    [Serializable]
    public class ModelSessionTokenRequestMessage
    {
        public ModelSessionTokenRequestMessage(ServiceSessionToken sessionToken)
        {
            SessionToken = sessionToken;
        }

        public ServiceSessionToken SessionToken { get; private set; }
    }
}
