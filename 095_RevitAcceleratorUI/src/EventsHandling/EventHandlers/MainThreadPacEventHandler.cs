/*
 * Base for event handlers whose work must run on the thread that created them. HandlePacEvent
 * passes each event synchronously to that thread's dispatcher and calls the subclass's
 * HandleInMainThread. Subclasses must override PacEventType, because the base getter throws.
 */
using System;
using System.Windows.Threading;
using RevitAccelerator.UiInterop.Eventing;

namespace RevitAccelerator.UI.EventsHandling.EventHandlers
{
    public abstract class MainThreadPacEventHandler : IPacEventHandler
    {
        private readonly Dispatcher _mainThreadDispatcher;

        protected abstract void HandleInMainThread(PacEvent evnt);

        protected MainThreadPacEventHandler()
        {
            // Captures the dispatcher of the constructing thread, so instances have to be created
            // on the UI thread.
            _mainThreadDispatcher = Dispatcher.CurrentDispatcher;
        }

        public virtual Type PacEventType => throw new NotImplementedException(
            $"{nameof(MainThreadPacEventHandler)} is an abstract class.");

        public void HandlePacEvent(PacEvent evnt)
        {
            try
            {
                _mainThreadDispatcher.Invoke(new Action<PacEvent>(HandleInMainThread), evnt);

            }
            catch (Exception ex)
            {
                // An exception with an inner exception is rethrown as that inner one, so callers
                // get the handler's own exception instead of the wrapper; any other exception is
                // rethrown unchanged.
                if (ex.InnerException == null) throw;
                throw ex.InnerException;
            }
        }
    }
}
