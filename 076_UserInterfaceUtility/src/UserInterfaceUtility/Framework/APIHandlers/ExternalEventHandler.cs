/*
 * Wraps a Revit ExternalEvent so that one worker at a time can run inside Revit's API context.
 * RaiseEvent stores the worker and raises the event, and Revit later calls Execute, which runs
 * that worker. A non-null Worker marks a pending request, so further raises are refused until
 * Execute has finished.
 */
using System;
using Autodesk.Revit.UI;

namespace UserInterfaceUtility.Framework.APIHandlers
{
    class ExternalEventHandler : IExternalEventHandler
    {
        private ExternalEvent m_event;
        public IExternalEventWorker Worker { get; set; }
        public bool InUsing => Worker != null;

        public ExternalEventHandler(bool enableJournal = false)
        {
            if (enableJournal)
            {
                m_event = ExternalEvent.CreateJournalable(this);
            }
            else
            {
                m_event = ExternalEvent.Create(this);
            }
            Worker = null;
        }

        public void Destroy()
        {
            m_event.Dispose();
        }

        public bool RaiseEvent(IExternalEventWorker theWorker)
        {
            if (InUsing)
            {
                //can't do another operation when one is pending
                return false;
            }

            if (theWorker == null)
            {
                //invalid input
                return false;
            }
            
            // The worker is stored before Raise because Execute reads it later, when Revit calls
            // back.
            Worker = theWorker;

            ExternalEventRequest eventRequest = m_event.Raise();
            // When Revit does not accept the request, the worker is cleared so that InUsing turns
            // false and later raises can go ahead.
            if (eventRequest != ExternalEventRequest.Accepted)
            {
                //no UI, can't execute
                Worker = null;
                return false;
            }

            return true;
        }

        public void Execute(UIApplication app)
        {
            try
            {
                Worker.Execute(app);
            }
            finally
            {
                // Clearing the worker in finally frees the handler even when the worker throws.
                // Otherwise every later RaiseEvent would fail.
                Worker = null;
            }
        }

        public String GetName()
        {
            return @"CEFRevitUtils.ExternalEventHandler";
        }
    }
}
