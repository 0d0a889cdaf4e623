// Stand-in for the model server's client-server library: a proxy to one service of a server, closed on dispose.
using System;

namespace Autodesk.RevitServer.Enterprise.Common.ClientServer.Proxy
{
    public interface IClientProxy<T> : IDisposable
    {
        T Proxy { get; }
    }
}
