// Stand-in for the host's API: the host-side reply object of its cloud-collaboration calls (RevitRpcReadAllPermissionsUpdatesResponse).
using System;

namespace Autodesk.Revit.Proxy.C4R
{
    /// <summary>
    /// Disposing only sets IsValidObject to false and the properties still return their values,
    /// whereas the host's disposed objects throw InvalidObjectException.
    /// </summary>
    public class RevitRpcReadAllPermissionsUpdatesResponseProxy : IDisposable
    {
        private bool m_disposed;

        public RevitRpcReadAllPermissionsUpdatesResponseProxy(Guid permissionsIdentityGuid, int transactionId, string updates, object statusResponse)
        {
            PermissionsIdentityGuid = permissionsIdentityGuid;
            TransactionId = transactionId;
            Updates = updates;
            StatusResponse = statusResponse;
        }

        public Guid PermissionsIdentityGuid { get; }
        public int TransactionId { get; }
        public string Updates { get; }
        public object StatusResponse { get; }
        public bool IsValidObject => !m_disposed;

        public void Dispose() => m_disposed = true;
    }
}
