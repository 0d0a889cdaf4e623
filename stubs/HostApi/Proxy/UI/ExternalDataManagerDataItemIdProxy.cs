// Stand-in for the host's API: the host-side id of a row of the outside data manager window.
using System;

namespace Autodesk.Revit.Proxy.UI
{
    public class ExternalDataManagerDataItemIdProxy : IDisposable
    {
        private bool m_disposed;

        public ExternalDataManagerDataItemIdProxy(long id)
        {
            Id = id;
        }

        public long Id { get; }
        public bool IsValidObject => !m_disposed;

        public void Dispose() => m_disposed = true;
    }
}
