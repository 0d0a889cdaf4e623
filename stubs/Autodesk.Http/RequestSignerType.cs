// Stand-in for the maker's REST client library: which signer a client's requests are signed with.
namespace Autodesk.Http
{
    public enum RequestSignerType
    {
        None,
        Custom
    }
}
