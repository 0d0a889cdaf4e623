using System;
using System.Collections.Generic;
using System.Linq;

namespace UserInterfaceUtility.Framework.APIHandlers
{
    /// <summary>
    /// Keeps the external event handlers that the add-ins register while they start, since external
    /// events can only be created in the host's API context, and hands each worker to a free one.
    /// </summary>
    public class ExternalEventsManager
    {
        private static readonly Lazy<ExternalEventsManager> s_instance = new Lazy<ExternalEventsManager>(() => new ExternalEventsManager());
        private readonly List<ExternalEventHandler> m_handlers = new List<ExternalEventHandler>();

        private ExternalEventsManager()
        {
        }

        public static ExternalEventsManager Instance => s_instance.Value;

        /// <summary>
        /// Each call adds one handler, so every add-in that registers can have a worker pending.
        /// </summary>
        public void RegisterHandlers(bool enableJournal)
        {
            lock (m_handlers)
            {
                m_handlers.Add(new ExternalEventHandler(enableJournal));
            }
        }

        /// <summary>
        /// Returns false when no handler is registered or free, or when the host refuses the event.
        /// </summary>
        public bool Execute(IExternalEventWorker worker)
        {
            lock (m_handlers)
            {
                ExternalEventHandler handler = m_handlers.FirstOrDefault(h => !h.InUsing);
                return handler != null && handler.RaiseEvent(worker);
            }
        }
    }
}
