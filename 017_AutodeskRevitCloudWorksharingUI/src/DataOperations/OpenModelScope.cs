/*
 * Tracks one user-requested model open. It shows an OpenModelUI for the named model as soon as it
 * is created, then uses the events forwarded by OpenModelScopeBase to point that UI at the path
 * actually opened or downloaded. Completion is held back until Dispose. Errors caught by the
 * caller are shown through handleError, with a troubleshooting type and link text chosen from the
 * exception's type. Callers wrap the open in a using block so that Dispose runs after the open
 * returns.
 */
using System;
using System.IO;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudWorksharing;
using Autodesk.Revit.CloudWorksharing.UI;
using Autodesk.Revit.CloudWorksharing.UI.Utils;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.CloudWorksharing.UI.Properties;
using Autodesk.Revit.UI;


namespace Autodesk.Revit.CloudWorksharing.UI.DataOperations
{
    /// <summary>
    /// This class handles opening model requested by the user, encompasicing an exception
    /// guard on the main thread and cancellation requests from the opening progress UI.
    /// </summary>
    public class OpenModelScope : OpenModelScopeBase
    {
        /// <summary>
        /// Holds the base completion captured by complete; it runs only in Dispose.
        /// </summary>
        private Action mDelayedCompeletion;
        private string mModelName;
        /// <summary>
        /// Set by the first opening or download event so that the UI is retargeted only once per
        /// scope.
        /// </summary>
        private bool mReallyStarted;
        /// <summary>
        /// Set by handleError(Exception); Dispose then leaves the UI open so the error stays
        /// visible.
        /// </summary>
        private bool mExceptionThrownDuringOpening;
        private bool mTaskHasBeenCanceled;

        private OpenModelUI mOpenModelUI;

        public OpenModelScope(UIApplication app, string modelName, bool isSingleUser)
            : base(app)
        {
            // Created before any event arrives so that progress is visible from the start. The
            // display name serves as a placeholder until reallyStart supplies the real path.
            OpenUI = new OpenModelUI(app, modelName, false, false, false, isSingleUser);
            mDelayedCompeletion = null;
            mModelName = modelName;
            mReallyStarted = false;
            mExceptionThrownDuringOpening = false;
            mTaskHasBeenCanceled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The deferred completion runs here, after the open call has returned, so
                // finishLoad is issued at the end of the scope and not from inside the
                // DocumentOpened event.
                if (mDelayedCompeletion != null)
                {
                    mDelayedCompeletion();
                    mDelayedCompeletion = null;
                }
                // The UI is closed only when a cancel was reported and no exception was handled.
                // The reference is cleared in every case.
                if (!mExceptionThrownDuringOpening && mTaskHasBeenCanceled)
                {
                    OpenUI?.Close();
                }
                OpenUI = null;
            }

            base.Dispose(disposing);
        }

        protected override OpenModelUI OpenUI { get { return mOpenModelUI; } set { mOpenModelUI = value; } }

        protected override void hostOpening(string path)
        {
            reallyStart(path, false, false);
            base.hostOpening(path);
        }

        protected override void hostDownloading(string path, bool fullDownload, bool successful)
        {
            reallyStart(path, true, fullDownload);
            base.hostDownloading(path, fullDownload, successful);
        }

        protected override void hostCanceled()
        {
            mTaskHasBeenCanceled = true;
            base.hostCanceled();
        }

        protected override void complete(string path)
        {
            // Each call replaces any earlier completion instead of adding to it, so only the last
            // successfully opened path is finished.
            mDelayedCompeletion = () => {base.complete(path);};
        }

        public void handleError(Exception exception, Autodesk.Revit.ApplicationServices.Application app)
        {
            mExceptionThrownDuringOpening = true;
            if (OpenUI == null)
            {
                return;
            }

            // A cancellation is not treated as an error: the UI is closed without a message.
            if (exception is Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                OpenUI.Close();
                return;
            }

            string msg = ExceptionUtils.mapExceptionToMessage(exception, app, mModelName);
            OpenUI.UpdateErrorMessage(msg, null);

            TroubleshootingExceptionTypes exceptionType = ConvertExceptionToExceptionType(exception);
            OpenUI.setFailure(exceptionType);

            UpdateTroubleshootHyperlinkText(exception);
        }

        /// <summary>
        /// Used for conditions found before any open starts, such as a model held by another user,
        /// where there is no exception to map.
        /// </summary>
        public void handleError(string msg, string detailMsg = null)
        {
            OpenUI.UpdateErrorMessage(msg, detailMsg);
            OpenUI.setFailure();
        }

        /// <summary>
        /// Updates the troubleshooting hyperlink text depending on the exception type which has been thrown
        /// </summary>
        /// <param name="exception"></param>
        private void UpdateTroubleshootHyperlinkText(Exception exception)
        {
            // Other exception types leave the link text unchanged.
            if (exception is ServerModelCorruptedException)
            {
                OpenUI.UpdateTroubleshootHyperlinkText(Resources.String_Revit_TroubleshootModelCorrupted);
            }
            else if (exception is RevitServerCommunicationException)
            {
                OpenUI.UpdateTroubleshootHyperlinkText(Resources.String_Revit_TroubleshootInternetConnection);
            }
            else if (exception is InsufficientResourcesException)
            {
                OpenUI.UpdateTroubleshootHyperlinkText(Resources.String_Revit_TroubleshootLowDiskSpace);
            }
        }

        /// <summary>
        /// Matches a given C# exception to a non-native type
        /// </summary>
        /// <param name="exception"></param>
        /// <returns>A troubleshooting exception type</returns>
        private TroubleshootingExceptionTypes ConvertExceptionToExceptionType(Exception exception)
        {
            // Checks exception types in the same order as UpdateTroubleshootHyperlinkText. Any
            // other exception maps to StandardException.
            if (exception is ServerModelCorruptedException)
            {
                return TroubleshootingExceptionTypes.ModelCorrupted;
            }
            else if (exception is RevitServerCommunicationException)
            {
                return TroubleshootingExceptionTypes.RevitServerCommunication;
            }
            else if (exception is InsufficientResourcesException)
            {
                return TroubleshootingExceptionTypes.InsufficientResourcesException;
            }
            else
            {
                return TroubleshootingExceptionTypes.StandardException;
            }
        }

        private void reallyStart(string path, bool includeDownload, bool fullDownload)
        {
            if (!mReallyStarted)
            {
                // The model name is replaced by the file name of the event path, and
                // mapExceptionToMessage uses that name in later error messages.
                mModelName = Path.GetFileName(path);
                OpenUI.recycle(path, includeDownload, fullDownload);
                mReallyStarted = true;
            }
        }
    }
}
