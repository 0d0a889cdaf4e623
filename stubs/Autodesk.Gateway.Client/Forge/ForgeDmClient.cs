// Stand-in for the maker's API gateway client library: the document-management client, signed for the signed-in user.
using System;
using Autodesk.Http;

namespace Autodesk.Gateway.Client.Forge
{
    public class ForgeDmClient : RestServiceClient, IForgeDmClient
    {
        public ForgeDmClient(ForgeDmThreeLeggedOptions options, IServiceProvider services, IRestRequestSigner signer)
            : base(options, services, signer)
        {
        }
    }
}
