// Stand-in for the host's API: the host-side local copy of a store of named strings.
using System;

namespace Autodesk.Revit.Proxy.DB
{
    public class GenericRepoLocalStorageProxy : IDisposable
    {
        private bool m_disposed;

        public bool IsValidObject => !m_disposed;

        public void Dispose() => m_disposed = true;
    }
}
