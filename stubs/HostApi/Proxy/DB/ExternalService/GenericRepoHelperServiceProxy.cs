// Stand-in for the host's API: the host-side service that takes the undo/redo helper of stored strings.
using System;

namespace Autodesk.Revit.Proxy.DB.ExternalService
{
    public class GenericRepoHelperServiceProxy : IDisposable
    {
        private bool m_disposed;

        public bool IsValidObject => !m_disposed;

        public void Dispose() => m_disposed = true;
    }
}
