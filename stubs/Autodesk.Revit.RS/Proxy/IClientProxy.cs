// Stand-in for the cloud model server's client-server library: a proxy to one service, closed on dispose.
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy
{
    public interface IClientProxy<T> : IDisposable
    {
        T Proxy { get; }
    }
}
