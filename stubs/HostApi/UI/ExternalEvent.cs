// Stand-in for the host's API: an event that any thread raises and the host runs when it is next idle.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI
{
    public class ExternalEvent : IDisposable
    {
        private static readonly List<ExternalEvent> s_pending = new List<ExternalEvent>();
        private readonly IExternalEventHandler m_handler;
        private bool m_disposed;

        private ExternalEvent(IExternalEventHandler handler)
        {
            m_handler = handler;
        }

        public bool IsPending
        {
            get
            {
                lock (s_pending)
                {
                    return s_pending.Contains(this);
                }
            }
        }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        /// <summary>The stand-in keeps no journal, so a journalable event runs as any other.</summary>
        public static ExternalEvent CreateJournalable(IExternalEventHandler handler) => new ExternalEvent(handler);

        public ExternalEventRequest Raise()
        {
            lock (s_pending)
            {
                if (m_disposed)
                {
                    return ExternalEventRequest.Denied;
                }
                if (s_pending.Contains(this))
                {
                    return ExternalEventRequest.Pending;
                }
                s_pending.Add(this);
                return ExternalEventRequest.Accepted;
            }
        }

        public void Dispose()
        {
            lock (s_pending)
            {
                m_disposed = true;
                s_pending.Remove(this);
            }
        }

        /// <summary>Stand-in plumbing: the host, when idle, runs every event raised since; returns the handlers' names.</summary>
        public static IList<string> RaisePending(UIApplication application)
        {
            List<ExternalEvent> pending;
            lock (s_pending)
            {
                pending = s_pending.ToList();
                s_pending.Clear();
            }
            foreach (var externalEvent in pending)
            {
                externalEvent.m_handler.Execute(application);
            }
            return pending.Select(e => e.m_handler.GetName()).ToList();
        }
    }
}
