// Stand-in for the model server's client-server library: a streamed call to a server.
namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Proxy.Actions
{
    public class StreamAction : IProxyAction
    {
        protected StreamAction(string targetNode)
        {
            TargetNode = targetNode;
        }

        public string TargetNode { get; private set; }

        public virtual bool Secured
        {
            get { return false; }
        }

        public static IProxyAction GetAction(string targetNode)
        {
            return new StreamAction(targetNode);
        }
    }
}
