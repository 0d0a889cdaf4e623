// Stand-in for the host's API: the host-side description of one property of outside data.
using System;

namespace Autodesk.Revit.Proxy.DB
{
    public class ExternalDataPropertyInfoProxy : IDisposable
    {
        private bool m_disposed;

        public bool IsValidObject => !m_disposed;

        public void Dispose() => m_disposed = true;
    }
}
