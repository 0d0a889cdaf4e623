// Stand-in for the maker's API gateway client library: the document-management client.
namespace Autodesk.Gateway.Client.Forge
{
    public interface IForgeDmClient
    {
    }
}
