// Stand-in for the model server's client-server library: hands out proxies to the model service of another server. The
// other server is a small replacement on this machine: the folder that the setting PeerServerRootDir (the application's
// configuration) names holds one folder per server node, and its model service serves the files under that folder.
using System;
using System.Configuration;
using System.IO;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.ServiceContract.Model;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Proxy
{
    public class ProxyManager : IProxyManager
    {
        /// <summary>Stand-in plumbing: the folder of the other servers, one folder per server node.</summary>
        public string PeerServerRootDir { get; set; } = ConfigurationManager.AppSettings["PeerServerRootDir"];

        public IClientProxy<T> GetProxy<T>(IProxyAction action) where T : class
        {
            if (typeof(T) != typeof(IModelService))
                throw new NotSupportedException("No replacement serves " + typeof(T).Name + ".");
            string root = PeerServerRootDir;
            if (string.IsNullOrEmpty(root))
                throw new InvalidOperationException("The setting PeerServerRootDir names no folder of the other servers.");
            return new ClientProxy<T>((T)(object)new FolderModelService(Path.Combine(root, action.TargetNode)));
        }

        private class ClientProxy<T> : IClientProxy<T>
        {
            public ClientProxy(T proxy)
            {
                Proxy = proxy;
            }

            public T Proxy { get; private set; }

            public void Dispose()
            {
            }
        }
    }
}
