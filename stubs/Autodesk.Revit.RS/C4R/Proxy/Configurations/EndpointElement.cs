// Stand-in for the cloud model server's client-server library: the address of one service endpoint.
using System;

namespace Autodesk.C4R.Model.Common.ClientServer.Proxy.Configurations
{
    [Serializable]
    public class EndpointElement
    {
        public string Scheme { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }

        public string Path { get; set; }
    }
}
