// Stand-in for the model server's client-server library: a user's request to save a model.
using System;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.SessionToken;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.TransactionalSafety
{
    [Serializable]
    public class SaveRequestMessage : ModelSessionTokenRequestMessage
    {
        public SaveRequestMessage(ServiceSessionToken sessionToken, bool firstPassForCreateNewCentral)
            : base(sessionToken)
        {
            FirstPassForCreateNewCentral = firstPassForCreateNewCentral;
        }

        public bool FirstPassForCreateNewCentral { get; private set; }
    }
}
