// Stand-in for the host's API: the host-side tool button of the outside data manager window, with the commands
// of its drop-down.
using System;
using System.Collections.Generic;
using Autodesk.Revit.Proxy.DB;

namespace Autodesk.Revit.Proxy.UI
{
    public class ExternalDataManagerToolProxy : IDisposable
    {
        private bool m_disposed;

        public ExternalDataManagerToolProxy(GuidEnumProxy commandId)
        {
            CommandId = commandId;
        }

        public ExternalDataManagerToolProxy(ExternalDataManagerToolProxy other)
        {
            CommandId = other.CommandId;
            ChildCommandIds = new List<GuidEnumProxy>(other.ChildCommandIds);
        }

        public GuidEnumProxy CommandId { get; }
        public IList<GuidEnumProxy> ChildCommandIds { get; set; } = new List<GuidEnumProxy>();
        public bool IsValidObject => !m_disposed;

        public void Dispose() => m_disposed = true;
    }
}
