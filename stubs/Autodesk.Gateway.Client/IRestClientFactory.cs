// Stand-in for the maker's API gateway client library: makes a client on demand.
namespace Autodesk.Gateway.Client
{
    public interface IRestClientFactory<out TClient>
    {
        TClient CreateClient();
    }
}
