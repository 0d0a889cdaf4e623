// Stand-in for the coordination-model change library: gives registered modeless windows access to the host's model.
// A window asks for access; the host, when next idle, runs an external event that makes the window the one executing
// and calls it back.
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using LightboxCore.IMP;

namespace LightboxUtils
{
    public class ModelessUIManager
    {
        private static readonly ModelessUIManager s_instance = new ModelessUIManager();
        private readonly Dictionary<Guid, IModelessUI> m_windows = new Dictionary<Guid, IModelessUI>();
        private readonly Queue<Guid> m_requests = new Queue<Guid>();
        private readonly ExternalEvent m_access;
        private Guid m_executing = Guid.Empty;

        private ModelessUIManager()
        {
            m_access = ExternalEvent.Create(new AccessHandler(this));
        }

        public static ModelessUIManager Instance() => s_instance;

        public Guid RegisterUI(IModelessUI ui)
        {
            var id = Guid.NewGuid();
            m_windows[id] = ui;
            return id;
        }

        public void UnregisterUI(Guid id) => m_windows.Remove(id);

        /// <summary>The window being given access now; empty outside an access.</summary>
        public Guid GetCurrentExecutingUI() => m_executing;

        /// <summary>Asks the host for access for the window; false when it is not registered.</summary>
        public bool RequestAccess(Guid id)
        {
            if (!m_windows.ContainsKey(id))
            {
                return false;
            }
            if (!m_requests.Contains(id))
            {
                m_requests.Enqueue(id);
            }
            m_access.Raise();
            return true;
        }

        private class AccessHandler : IExternalEventHandler
        {
            private readonly ModelessUIManager m_manager;

            public AccessHandler(ModelessUIManager manager) { m_manager = manager; }

            public void Execute(UIApplication app)
            {
                while (m_manager.m_requests.Count > 0)
                {
                    var id = m_manager.m_requests.Dequeue();
                    if (m_manager.m_windows.TryGetValue(id, out var ui))
                    {
                        m_manager.m_executing = id;
                        try
                        {
                            ui.AccessGranted();
                        }
                        finally
                        {
                            m_manager.m_executing = Guid.Empty;
                        }
                    }
                }
            }

            public string GetName() => "Coordination model changes access";
        }
    }
}
