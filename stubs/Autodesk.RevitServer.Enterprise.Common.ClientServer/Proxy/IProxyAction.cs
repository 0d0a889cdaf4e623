// Stand-in for the model server's client-server library: which server a proxy reaches and how.
namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Proxy
{
    public interface IProxyAction
    {
        string TargetNode { get; }

        bool Secured { get; }
    }
}
