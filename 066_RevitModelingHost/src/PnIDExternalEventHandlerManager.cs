using System.Collections.Generic;
using Autodesk.Revit.UI;
using UserInterfaceUtility.Framework.APIHandlers;

namespace RevitModelingHost
{
    /// <summary>
    /// Runs the add-in's workers in the host's API context: a worker raised from any thread waits in a queue until the
    /// host, next idle, runs the manager's external event.
    /// </summary>
    public class PnIDExternalEventHandlerManager : IExternalEventHandler
    {
        public static PnIDExternalEventHandlerManager Instance { get; } = new PnIDExternalEventHandlerManager();

        private readonly Queue<IExternalEventWorker> m_workers = new Queue<IExternalEventWorker>();
        private ExternalEvent m_event;

        /// <summary>Made while the add-in starts, since external events are made in the API context only.</summary>
        public void RegisterHandlers()
        {
            if (m_event == null)
                m_event = ExternalEvent.Create(this);
        }

        public void Destroy()
        {
            m_event?.Dispose();
            m_event = null;
            lock (m_workers)
                m_workers.Clear();
        }

        /// <summary>False when the handler is not registered or the host refuses the event.</summary>
        public bool RaiseEvent(IExternalEventWorker worker)
        {
            if (m_event == null || worker == null)
                return false;
            lock (m_workers)
                m_workers.Enqueue(worker);
            return m_event.Raise() != ExternalEventRequest.Denied;
        }

        public void Execute(UIApplication app)
        {
            while (true)
            {
                IExternalEventWorker worker;
                lock (m_workers)
                {
                    if (m_workers.Count == 0)
                        return;
                    worker = m_workers.Dequeue();
                }
                worker.Execute(app);
            }
        }

        public string GetName() => "PnIDExternalEventHandlerManager";
    }
}
