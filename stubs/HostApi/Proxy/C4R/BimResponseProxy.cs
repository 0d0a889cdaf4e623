// Stand-in for the host's API: the host-side reply object of its cloud-collaboration calls (BimResponse).
using System;

namespace Autodesk.Revit.Proxy.C4R
{
    public class BimResponseProxy : IDisposable
    {
        private bool m_disposed;

        public BimResponseProxy(int responseCode)
        {
            ResponseCode = responseCode;
        }

        public int ResponseCode { get; }
        public bool IsValidObject => !m_disposed;

        public void Dispose() => m_disposed = true;
    }
}
