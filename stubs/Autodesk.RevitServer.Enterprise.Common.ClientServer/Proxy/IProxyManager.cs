// Stand-in for the model server's client-server library: hands out proxies to the services of servers.
namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Proxy
{
    public interface IProxyManager
    {
        IClientProxy<T> GetProxy<T>(IProxyAction action) where T : class;
    }
}
