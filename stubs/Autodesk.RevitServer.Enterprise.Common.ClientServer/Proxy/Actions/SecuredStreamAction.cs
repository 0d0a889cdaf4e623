// Stand-in for the model server's client-server library: a streamed call to a server over a secured channel.
namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Proxy.Actions
{
    public class SecuredStreamAction : StreamAction
    {
        private SecuredStreamAction(string targetNode)
            : base(targetNode)
        {
        }

        public override bool Secured
        {
            get { return true; }
        }

        public static new IProxyAction GetAction(string targetNode)
        {
            return new SecuredStreamAction(targetNode);
        }
    }
}
