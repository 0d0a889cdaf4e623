using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.CloudWorksharing.UI.SyncQueue
{
    /// <summary>
    /// Holds the one sync queue window of the session: made when first asked for, forgotten once closed.
    /// </summary>
    public class SyncQueueWindowWrapper
    {
        private readonly Application _application;
        private SyncQueueWindow _window;

        public SyncQueueWindowWrapper(Application application)
        {
            _application = application;
        }

        /// <summary>
        /// The window; with <paramref name="create"/> a new one when none is open, else null then.
        /// </summary>
        public SyncQueueWindow GetWindow(bool create)
        {
            if (_window == null && create)
            {
                _window = new SyncQueueWindow();
                _window.Closed += (sender, args) => _window = null;
                _application.WriteJournalComment("Sync queue window created.", false);
            }
            return _window;
        }
    }
}
