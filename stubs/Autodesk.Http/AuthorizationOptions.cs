// Stand-in for the maker's REST client library: how a client signs its requests.
namespace Autodesk.Http
{
    public class AuthorizationOptions
    {
        public RequestSignerType SignerType { get; set; }
        public IRestRequestSigner CustomSigner { get; set; }
    }
}
