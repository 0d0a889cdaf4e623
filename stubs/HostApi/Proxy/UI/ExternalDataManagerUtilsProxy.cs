// Stand-in for the host's API: the host-side object behind the outside data manager's helpers.
using System;

namespace Autodesk.Revit.Proxy.UI
{
    public class ExternalDataManagerUtilsProxy : IDisposable
    {
        private bool m_disposed;

        public bool IsValidObject => !m_disposed;

        public void Dispose() => m_disposed = true;
    }
}
