// Stand-in for the host's UI framework services: keeps the modeless windows; a window that asks for access is granted it
// when the host is next idle (as an external event), and each registered window hears of selection changes.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;

namespace UIFrameworkServices
{
    public class ModelessUIManager : IExternalEventHandler
    {
        private static readonly ModelessUIManager s_instance = new ModelessUIManager();
        private readonly Dictionary<Guid, IModelessUI> m_windows = new Dictionary<Guid, IModelessUI>();
        private readonly Queue<Guid> m_requests = new Queue<Guid>();
        private readonly ExternalEvent m_event;
        private Guid m_executing = Guid.Empty;

        private ModelessUIManager()
        {
            m_event = ExternalEvent.Create(this);
        }

        public static ModelessUIManager Instance() => s_instance;

        public Guid RegisterUI(IModelessUI window)
        {
            var id = Guid.NewGuid();
            m_windows[id] = window;
            return id;
        }

        public void UnregisterUI(Guid id) => m_windows.Remove(id);

        /// <summary>The window being granted access now; empty outside a grant.</summary>
        public Guid GetCurrentExecutingUI() => m_executing;

        public void RequestAccess(Guid id)
        {
            m_requests.Enqueue(id);
            m_event.Raise();
        }

        /// <summary>Stand-in plumbing: the user's selection changed; each registered window hears of it.</summary>
        public void RaiseSelectionChanged()
        {
            foreach (var window in m_windows.ToList())
            {
                m_executing = window.Key;
                window.Value.SelectionChanged();
            }
            m_executing = Guid.Empty;
        }

        public void Execute(UIApplication app)
        {
            while (m_requests.Count > 0)
            {
                var id = m_requests.Dequeue();
                if (m_windows.TryGetValue(id, out var window))
                {
                    m_executing = id;
                    window.AccessGranted();
                }
            }
            m_executing = Guid.Empty;
        }

        public string GetName() => "modeless UI access";
    }
}
