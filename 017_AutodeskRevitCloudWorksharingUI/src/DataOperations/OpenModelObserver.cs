using Autodesk.Revit.CloudWorksharing.UI.Views;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;


namespace Autodesk.Revit.CloudWorksharing.UI.DataOperations
{
    /// <summary>
    /// This singleton creates and manages the open progress UI for all opens other than user-requested opens.
    /// (Those are handled by an instance of OpenModelScope)
    /// </summary>
    public class OpenModelObserver : OpenModelScopeBase
    {
        /// <summary>
        /// Holds only one instance; registering again disposes the previous instance before
        /// replacing the reference.
        /// </summary>
        private static OpenModelObserver mSingleton;

        private UIApplication mUIApp;
        private OpenModelUI mOpenModelUI;

        /// <summary>
        /// Creates and destroys the singleton. Call these functions from external
        /// event handlers for Idling and ViewActivating, respectively.
        /// </summary>
        public static void registerSingleton(UIApplication app)
        {
            unregisterSingleton();
            mSingleton = new OpenModelObserver(app);
        }

        public static void unregisterSingleton()
        {
            if (mSingleton != null)
            {
                mSingleton.Dispose();
                mSingleton = null;
            }
        }

        /// <summary>
        /// Private constructor since this is a singleton.
        /// </summary>
        private OpenModelObserver(UIApplication app)
            : base(app)
        {
            mUIApp = app;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override OpenModelUI OpenUI { get { return mOpenModelUI; } set { mOpenModelUI = value; } }

        protected override void hostOpening(string path)
        {
            // A progress UI is created only for cloud paths, and only when neither this observer
            // nor the collaboration dialog is already showing one.
            if (ModelPathUtils.ConvertUserVisiblePathToModelPath(path).CloudPath)
            {
                //Called from the UI, no need to re-display
                if (OpenUI == null && !CollaborationOpenDialog.IsDisplaying())
                {
                    OpenUI = new OpenModelUI(mUIApp, path, false, false, true);
                }
            }
            else
            {
                // Launcher now handles the cloud model open.
                // We need to dispose of the UI to avoid it being stuck open.
                OpenUI = null;
            }

            base.hostOpening(path);
        }

        protected override void hostOpened(string path, bool successful)
        {
            // Base runs first, then the UI is released whether the open succeeded or not, so the
            // next open builds a new UI.
            base.hostOpened(path, successful);
            if (OpenUI != null)
            {
                if (!successful)
                {
                    OpenUI.setFailure();
                }
                OpenUI = null;
            }
        }

        protected override void hostDownloading(string path, bool fullDownload, bool successful)
        {
            // A failed download marks any existing UI as failed and releases it; a successful one
            // creates a UI only if none is showing.
            if (!successful)
            {
                // The interception of DocumentOpening normally doesn't fire
                // for a cloud model; we need to get notified by the
                // RelatedFileEvents that the download is about to happen.
                if (OpenUI != null)
                {
                    OpenUI.setFailure();
                    OpenUI = null;
                }
            }
            else if (OpenUI == null &&  !CollaborationOpenDialog.IsDisplaying()) {

                OpenUI = new OpenModelUI(mUIApp, path, true, fullDownload, true);
            }
            base.hostDownloading(path, fullDownload, successful);
        }
    }
}
