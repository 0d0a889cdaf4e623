// Stand-in for the host's API: the host-side description of one property of outside data.
using System;

namespace Autodesk.Revit.Proxy.DB
{
    public class ExternalDataPropertyInfoProxy : IDisposable
    {
        private bool m_disposed;

        public bool IsValidObject => !m_disposed;

        /// <summary>The property's name in the data, the name shown for it, and the category it is shown under.</summary>
        public string KeyName { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        public string CategoryName { get; set; } = string.Empty;

        public void Dispose() => m_disposed = true;
    }
}
