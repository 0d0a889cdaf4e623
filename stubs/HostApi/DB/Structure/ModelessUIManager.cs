// Stand-in for the host's API: the host's manager of modeless editors: registers them, and grants an editor that asks for access when the host is idle.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Structure
{
    public class ModelessUIManager
    {
        private readonly Dictionary<Guid, IModelessUI> m_uis = new Dictionary<Guid, IModelessUI>();
        private readonly List<Guid> m_requests = new List<Guid>();

        public Guid RegisterUI(IModelessUI ui)
        {
            if (ui == null) return Guid.Empty;
            Guid id = Guid.NewGuid();
            m_uis[id] = ui;
            return id;
        }

        public void UnregisterUI(Guid id)
        {
            m_uis.Remove(id);
            m_requests.Remove(id);
        }

        public void RequestAccess(Guid id)
        {
            if (m_uis.ContainsKey(id) && !m_requests.Contains(id))
                m_requests.Add(id);
        }

        /// <summary>Stand-in plumbing: the host, idle, grants the editors that asked for access, in the order they asked.</summary>
        public void GrantPendingAccess()
        {
            var requests = new List<Guid>(m_requests);
            m_requests.Clear();
            foreach (Guid id in requests)
                if (m_uis.TryGetValue(id, out IModelessUI ui))
                    ui.AccessGranted();
        }
    }
}
