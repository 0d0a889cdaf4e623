// Stand-in for the maker's REST client library: the signer of a client that acts for the signed-in user (three-legged OAuth2).
namespace Autodesk.Http
{
    public class ThreeLeggedAuthorization<TClient>
    {
        public ThreeLeggedAuthorization(IRestRequestSigner signer)
        {
            Signer = signer;
        }

        public IRestRequestSigner Signer { get; }
    }
}
