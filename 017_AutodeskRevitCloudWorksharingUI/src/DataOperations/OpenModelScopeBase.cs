/*
 * Subscribes to the application's document-open, linked-resource and worksharing-progress events
 * for as long as an instance lives, and turns them into progress on an OpenModelUI supplied by a
 * derived class. A document open creates a root LoadDocumentProgressHandler, each linked resource
 * adds a child under the deepest open handler, and download progress goes to a per-location
 * indicator. Derived classes hook in through the virtual host methods and complete. Because the
 * base OpenUI returns null, the base class alone creates no handlers and no UI. Dispose must be
 * called to unsubscribe.
 */
using System;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace Autodesk.Revit.CloudWorksharing.UI.DataOperations
{
    /// <summary>
    /// Base class that listens to document, linked resource and download events
    /// and forwards their progress to the open progress UI.
    /// </summary>
    public class OpenModelScopeBase : IDisposable
    {
        private UIApplication mUIApp;
        private Autodesk.Revit.ApplicationServices.Application mApp;

        // For tracking progress messages coming from the application (i.e. the file copy to downloaded from the server)
        private System.Collections.Generic.KeyValuePair<string, Action<bool, double, double, double>>? mDownloadIndicator;

        // For tracking a doc being opened
        private LoadDocumentProgressHandler mHostDocOpeningProgresHandler;

        /// <summary>
        /// Every instance receives these events for any open in the application until it is
        /// disposed, not only for the open it was made for.
        /// </summary>
        public OpenModelScopeBase(UIApplication app)
        {
            mUIApp = app;
            mApp = app.Application;
            mDownloadIndicator = null;
            mHostDocOpeningProgresHandler = null;
            mApp.DocumentOpening += handleDocumentOpening;
            mApp.DocumentOpened += handleDocumentOpened;
            mApp.LinkedResourceOpening += handleLinkedResourceOpening;
            mApp.LinkedResourceOpened += handleLinkedResourceOpened;
            mApp.WorksharedOperationProgressChanged += handleCreateRvtProgressChanged;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes the same five handlers; without this call the instance keeps receiving events.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                mApp.DocumentOpening -= handleDocumentOpening;
                mApp.DocumentOpened -= handleDocumentOpened;
                mApp.LinkedResourceOpening -= handleLinkedResourceOpening;
                mApp.LinkedResourceOpened -= handleLinkedResourceOpened;
                mApp.WorksharedOperationProgressChanged -= handleCreateRvtProgressChanged;
            }
        }

        /// <summary>
        /// Derived classes override this with a backing field. The base value of null turns off
        /// every UI update below.
        /// </summary>
        protected virtual OpenModelUI OpenUI { get { return null; } set { } }

        protected virtual void hostOpening(string path)
        {
        }

        protected virtual void hostOpened(string path, bool successful)
        {
        }

        protected virtual void hostDownloading(string path, bool fullDownload, bool successful)
        {
        }

        protected virtual void hostCanceled()
        {
        }

        /// <summary>
        /// Called from handleDocumentOpened only after a successful open, and before hostOpened.
        /// </summary>
        protected virtual void complete(string path)
        {
            if (OpenUI != null)
            {
                OpenUI.finishLoad(path);
            }
        }

        private void handleDocumentOpening(object sender, DocumentOpeningEventArgs args)
        {
            
            // hostOpening runs first so that a derived class can create or retarget OpenUI before
            // it is checked below.
            hostOpening(args.PathName);
            // A handler left over from an earlier open that never reported DocumentOpened is
            // finished without reporting and then replaced.
            if (mHostDocOpeningProgresHandler != null)
            {
                mApp.WriteJournalComment(
                    String.Format("OpenModelScope warning: dangling progress handler {0} at handleDocumentOpening",
                        mHostDocOpeningProgresHandler.Path), false);
                mHostDocOpeningProgresHandler.finishHandling(false);
                mHostDocOpeningProgresHandler = null;
            }
            if (null != OpenUI)
            {
                Action<double> reportAction = OpenUI.startLoad(args.PathName, true);
                // The root handler has no parent; linked loads attach children beneath it.
                mHostDocOpeningProgresHandler = new LoadDocumentProgressHandler(mApp, args.PathName, null, reportAction);
                mHostDocOpeningProgresHandler.startHandling();
            }
        }

        private void handleDocumentOpened(object sender, DocumentOpenedEventArgs args)
        {
            bool successful = (args.Status == RevitAPIEventStatus.Succeeded);
            if (mHostDocOpeningProgresHandler != null)
            {
                // The success flag is passed as the report argument of finishHandling.
                mHostDocOpeningProgresHandler.finishHandling(successful);
                mHostDocOpeningProgresHandler = null;
            }
            // The download indicator is dropped so that the next download starts a fresh one.
            mDownloadIndicator = null;
            if (successful)
            {
                complete(args.Document.PathName);
            }
            // Only a successful open passes the document's path; otherwise an empty string is
            // passed.
            hostOpened(successful ? args.Document.PathName : String.Empty, successful);
            // Cancellation is checked separately from success, so hostCanceled runs after
            // hostOpened.
            if (args.Status == RevitAPIEventStatus.Cancelled)
            {
                hostCanceled();
            }
        }

        private void handleLinkedResourceOpening(object sender, LinkedResourceOpeningEventArgs args)
        {
            Action<double> reportAction = null;
            if (OpenUI != null)
            {
                reportAction = OpenUI.startLoad(args.LinkedResourcePathName, false);
            }
            if (mHostDocOpeningProgresHandler != null)
            {
                // The child is attached under the deepest open handler, so a link opened while
                // another link is loading nests beneath it, not beside it.
                LoadDocumentProgressHandler openHandler = mHostDocOpeningProgresHandler.OpenLeaf.addChild(args.LinkedResourcePathName, reportAction);
                openHandler.startHandling();
            }
        }

        private void handleLinkedResourceOpened(object sender, LinkedResourceOpenedEventArgs args)
        {
            if (mHostDocOpeningProgresHandler != null)
            {
                // Finishes the deepest open handler, which pairs each opened event with the most
                // recent unfinished opening.
                mHostDocOpeningProgresHandler.OpenLeaf.finishHandling();
            }
            if (OpenUI != null)
            {
                OpenUI.finishLoad(args.LinkedResourcePathName);
            }
        }

        private void handleCreateRvtProgressChanged(object sender, WorksharedOperationProgressChangedEventArgs args)
        {
            // Only related-file creation progress is handled; other worksharing progress is
            // ignored.
            if (args is CreateRelatedFileProgressChangedEventArgs)
            {
                CreateRelatedFileProgressChangedEventArgs ce = args as CreateRelatedFileProgressChangedEventArgs;
                bool successful = args.Status == RevitAPIEventStatus.Succeeded;

                // Only events that create a cloud shared local reach hostDownloading, but every
                // related-file event still updates the indicator.
                if (ce.CreatingCloudSharedLocal)
                {
                    hostDownloading(ce.Location, ce.FullDownload, successful);
                }
                if (OpenUI != null)
                {
                    // Example: progress for A, A, then B starts a second indicator for B. A later
                    // event for A starts yet another one, because only the last location is kept.
                    // The comparison ignores case.
                    if (mDownloadIndicator == null || !String.Equals(mDownloadIndicator.Value.Key, ce.Location, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // This is the first time seeing this location, or first time seeing progress from this location while another
                        // one is in progress.
                        mDownloadIndicator = new System.Collections.Generic.KeyValuePair<string, Action<bool, double, double, double>>(ce.Location, OpenUI.startDownload(ce.Location));
                    }
                    // Each event passes the download mode, speed, finished size and total size to
                    // the current indicator.
                    mDownloadIndicator.Value.Value(ce.FullDownload, ce.Speed, ce.FinishedSize, ce.TotalSize);
                }
            }
        }
    }
}
