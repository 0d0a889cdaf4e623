/*
 * Turns four Revit document events (open, save, save-as and sync with central) into a single
 * "RecentFileChanged" notification on the injected dispatcher, so a recent-files view can refresh.
 * RegisterEventHandlers and UnRegisterEventHandlers must be called with the same application
 * object to pair up.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;

namespace ModelBrowser
{
    public sealed class DocumentEventObserver
    {
        private readonly IEventDispatcher eventDispatcher;

        public DocumentEventObserver(IEventDispatcher eventDispatcher)
        {
            this.eventDispatcher = eventDispatcher;
        }

        /// <summary>
        /// A null application is ignored. Each call adds another subscription, so registering twice
        /// on one application would dispatch RecentFileChanged twice per document event.
        /// </summary>
        public void RegisterEventHandlers(ControlledApplication application)
        {
            if (application != null)
            {
                application.DocumentOpened += DocumentOpened;
                application.DocumentSaved += DocumentSaved;
                application.DocumentSavedAs += DocumentSavedAs;
                application.DocumentSynchronizedWithCentral += DocumentSynchronizedWithCentral;
            }
        }

        /// <summary>
        /// Removal works because the method-group delegates compare equal to the ones added earlier
        /// (same target instance and method). It must run on the same observer instance that
        /// registered.
        /// </summary>
        public void UnRegisterEventHandlers(ControlledApplication application)
        {
            if (application != null)
            {
                application.DocumentOpened -= DocumentOpened;
                application.DocumentSaved -= DocumentSaved;
                application.DocumentSavedAs -= DocumentSavedAs;
                application.DocumentSynchronizedWithCentral -= DocumentSynchronizedWithCentral;
            }
        }

        private void DocumentSavedAs(object sender, DocumentSavedAsEventArgs e)
        {
            eventDispatcher?.DispatchEvent("RecentFileChanged");
        }

        private void DocumentSaved(object sender, DocumentSavedEventArgs e)
        {
            eventDispatcher?.DispatchEvent("RecentFileChanged");
        }

        private void DocumentSynchronizedWithCentral(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
            eventDispatcher?.DispatchEvent("RecentFileChanged");
        }


        private void DocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            eventDispatcher?.DispatchEvent("RecentFileChanged");
        }
    }
}
