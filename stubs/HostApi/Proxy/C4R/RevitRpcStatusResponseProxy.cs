// Stand-in for the host's API: the host-side reply object of its cloud-collaboration calls (RevitRpcStatusResponse).
using System;

namespace Autodesk.Revit.Proxy.C4R
{
    public class RevitRpcStatusResponseProxy : IDisposable
    {
        private bool m_disposed;

        public RevitRpcStatusResponseProxy(int statusCode, string statusMessage, string wcfFault)
        {
            StatusCode = statusCode;
            StatusMessage = statusMessage;
            WcfFault = wcfFault;
        }

        public int StatusCode { get; }
        public string StatusMessage { get; }
        public string WcfFault { get; }
        public bool IsValidObject => !m_disposed;

        public void Dispose() => m_disposed = true;
    }
}
