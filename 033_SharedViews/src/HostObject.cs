/*
 * Gives the page in the embedded WebBrowserControl a COM-visible object whose public methods page
 * script calls by name. Results go back asynchronously through callbacks the page supplies, which
 * InvokeJavaScriptCallback wraps and runs. Sign-in state flows both ways: the page asks for the
 * token, login state and entitlement, and login and logout events from the observer are forwarded
 * to the one callback the page registered. An upload runs in order: startCollaborationCommand
 * creates an UploadSession and hands it to the controller, whose pipeline fills in the file
 * details; uploadCompleted later reports the outcome, deletes the temporary output and clears the
 * session.
 */
using System;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using System.IO;
using Newtonsoft.Json;
using System.Web;
using Autodesk.Revit.SSONET;
using UserInterfaceUtility.Framework.Processes;

namespace SharedViews
{
    /// <summary>
    /// HostObject is the host object of shared modeling views.
    /// It is required that the member names of HostObject match the command names
    /// in wwwroot/js/revit.js.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class HostObject
    {
        // The names of the functions in HostObject. Here, we don't use the automatic reflection
        // because the service may become unavailable, for example, when adding new
        // host object functions, they don't exist in previous released services.
        internal static string[] HostObjectFunctions = new string[]
        {
            // These first five functions could raise exceptions, so if you add new
            // ones you should only add them after this group.  Add only functions
            // that will be supported in production but not older versions of this
            // addin.
            "getOAuth2Token",
            "getIsLoggedIn",
            "getIsEntitled",
            "signIn",
            "startCollaborationCommand",
            "notifyUploadCompleted",
            "updateUploadProgress",
            "uploadCompleted",
            "launchBrowser",
            "launchHelp",
            "setLoginStatusChangedCallback",
            "notifyUploadIconRendered",
        };

        /// <summary>
        /// Numeric codes the page passes to uploadCompleted: positive values name the failing
        /// stage, negative values are states rather than failures, and 7 marks a user cancel that
        /// is not reported.
        /// </summary>
        internal enum SVErrorCodes
        {
            NoError = 0,
            CreateUploadSessionFailed = 1,
            GenerateSignedURLFailed = 2,
            RetrieveLocalFileFailed = 3,
            S3DirectUploadFailed = 4,
            CompleteOSSUploadFailed = 5,
            CreateShareFailed = 6,
            UploadCanceled = 7,

            Uploading = -1,
            ErrorNoInternet = -100
        }

        /// <summary>
        /// Set only by setLoginStatusChangedCallback; until then it is null and LoggedIn/LoggedOut
        /// do nothing, because InvokeJavaScriptCallback returns early on null.
        /// </summary>
        IJavaScriptCallback m_loginStatusChangeCallback;
        AdWebServieceObserver m_observer;
        WebBrowserControl m_webControl;

        private SharedViewController m_sharedViewController;
        private SharedViewsFrame m_mainFrame;
        /// <summary>
        /// Replaced on each startCollaborationCommand and set back to null at the end of
        /// uploadCompleted, so it describes at most one upload at a time.
        /// </summary>
        public UploadSession UploadSession { get; private set; }

        /// <summary>
        /// Any int is accepted, because the cast does not check the value: -100 gives the
        /// no-internet text, 0 gives an empty string, and 3, 7 or an undefined 42 all fall to the
        /// unexpected-error text.
        /// </summary>
        private string CodeToMessage(int errorCode)
        {
            SVErrorCodes errorCodes = (SVErrorCodes)errorCode;
            switch (errorCodes)
            {
                case SVErrorCodes.ErrorNoInternet:
                    return SharedViews.Properties.Resources.NoInternetConnection;
                case SVErrorCodes.NoError:
                    return "";
                default:
                    return SharedViews.Properties.Resources.UnexpectedError;
            }
        }

        /// <summary>
        /// Subscribing to the observer's events lets login and logout reach the page; the
        /// observer's delegates also hold a reference to this object.
        /// </summary>
        public HostObject(AdWebServieceObserver observer, SharedViewController sharedViewController, WebBrowserControl webControl, SharedViewsFrame mainFrame)
        {
            observer.LoggedInEvent += new AdWebServieceObserver.onLoggedIn(LoggedIn);
            observer.LoggedOutEvent += new AdWebServieceObserver.onLoggedOut(LoggedOut);
            m_observer = observer;
            m_sharedViewController = sharedViewController;
            m_webControl = webControl;
            m_mainFrame = mainFrame;
        }

        ~HostObject()
        {            
        }

        /// <summary>
        /// Takes the raw script object the page passed, wraps it through the web control, and only
        /// runs it when the wrapper reports it can execute; args are forwarded as the callback's
        /// arguments.
        /// </summary>
        internal void InvokeJavaScriptCallback(object callback, params object[] args)
        {
            if (callback == null)
            {
                return;
            }
            IJavaScriptCallback jsCallback = m_webControl.CreateJavaScriptCallback(callback);
            if (!jsCallback.CanExecute)
            {
                return;
            }
            // ExecuteAsync starts the call without waiting for the page. Only
            // InvalidOperationException is caught here and turned into a debug warning; any other
            // exception reaches the caller.
            try
            {
                jsCallback.ExecuteAsync(args);
            }
            catch (InvalidOperationException e)
            {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Error when executing js callback: " + e.Message, "Owner of Shared Views", "2024/05/31", 87, "F:\\Ship26.4\\2026_px64\\RevitAdditions\\Source\\Addins\\SharedViews\\Source\\Interop\\HostObject.cs");
            }
        }

        public void getOAuth2Token(object callback)
        {
            // Passes the token string exactly as the SSO service returned it, which may be null
            // when no token is available.
            InvokeJavaScriptCallback(callback, Utility.getAdSSOOAuth2AccessToken());
        }

        public void getIsLoggedIn(object callback)
        {
            InvokeJavaScriptCallback(callback, Utility.IsAdSSOLoginValid());
        }

        public void getIsEntitled(object callback)
        {
            if (callback != null)
            {
                // The SkipSubscriptionCheckInAddins debug mode bypasses the real entitlement query
                // and reports a subscribed user.
                EntitlementStatus entitlementStatus = Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("SkipSubscriptionCheckInAddins")
                    ? EntitlementStatus.EntitledSubscriptionUser : EntitlementHelper.GetEntitlement();

                // The enum goes to the page as its integer value.
                InvokeJavaScriptCallback(callback, (int)entitlementStatus);
            }
        }

        public void signIn(object callback)
        {
            // Tries an interactive login only when the current session is not valid. If that login
            // fails, the callback is never invoked.
            if (Utility.IsAdSSOLoginValid() || Autodesk.Revit.AdWebServicesBaseUI.GetInstance().Login())
            {
                // Login succeeded, directly call back.
                InvokeJavaScriptCallback(callback, Utility.getAdSSOOAuth2AccessToken());
            }
        }

        public void setLoginStatusChangedCallback(object authChangedCB)
        {
            // Disposes the previous wrapper before replacing it, so only the most recently
            // registered callback receives login changes.
            m_loginStatusChangeCallback?.Dispose();
            m_loginStatusChangeCallback = m_webControl.CreateJavaScriptCallback(authChangedCB);
        }

        public void notifyUploadIconRendered()
        {
            // Tolerates a null frame, in which case nothing is journaled.
            m_mainFrame?.AsyncEventJournal("Browser loading completed");
        }

        public void launchBrowser(string url, bool sign) {
            try
            {
                // Failures are written to the journal rather than returned to the page, so the
                // call always completes normally from the page's side.
                ProcessUtils.ProcessStart(url, null, true, true);
            }
            catch(Exception e)
            {
                Utility.LogJournal("Cannot launch browser due to error:" + e.Message);
            }
        }

        // Create job
        public void startCollaborationCommand()
        {
            // Without a controller no session is created, so a later uploadCompleted would find
            // UploadSession null.
            if (m_sharedViewController != null)
            {
                UploadSession = new UploadSession();
                m_sharedViewController.startCollaborationHandler(UploadSession);
            }
        }


        public void updateUploadProgress(string uploadId, long uploadedBytes, long totalBytes)
        {
        }

        public void notifyUploadCompleted(string uploadId, string status, int errorCode, string errorMessage, string viewerLink, string shortViewerLink, string viewableId, string additionalMetadataJson)
        {
            // Forwards only the first five arguments; the result handling is the same as for
            // uploadCompleted.
            uploadCompleted(uploadId, status, errorCode, errorMessage, viewerLink);
        }

        public void uploadCompleted(string uploadId, string status, int errorCode, string errorMessage, string viewerLink)
        {
            // Only the exact, case-sensitive string "SUCCESS" counts as success; any other status
            // is treated as a failure.
            if (status == "SUCCESS")
            {
                m_sharedViewController.NotificationHelper.NotifyCompleted(viewerLink);
                Utility.LogJournal("Shared view was created successfully:" + viewerLink);
            }
            else
            {
                // A cancel (code 7) is passed over without analytics, notification or journal
                // entry.
                if (errorCode != (int)SVErrorCodes.UploadCanceled)
                {
                    SharedViewsAdpAnalytics.Instance.CollectUploadException(errorMessage);
                    m_sharedViewController.NotificationHelper.NotifyError(CodeToMessage(errorCode), "");
                    Utility.LogJournal("Shared views uploading failed." + errorMessage);
                }
            }

            // With the ReserveIntermediateOutput debug mode on, the temporary files are kept for
            // inspection.
            if (!Utility.ShouldReserveIntermediateOutput())
            {
                // delete the folder where the temporary collaboration file was generated.
                string outputFolder = Path.GetDirectoryName(UploadSession.FileDirectoryName);
                // Deletes the parent of the collaboration file's folder, not that folder itself.
                // For example, FileDirectoryName "C:\t\job\out" removes "C:\t\job" together with
                // everything under it.
                DocManager.SafeDeleteFolder(outputFolder);
            }

            // Cleared whether the upload succeeded, failed or was canceled.
            UploadSession = null;
        }

        public void LoggedIn()
        {
            // On login the registered callback receives the callback object as its one argument;
            // LoggedOut calls it with no arguments, so the two events differ only in their
            // argument list.
            InvokeJavaScriptCallback(m_loginStatusChangeCallback, m_loginStatusChangeCallback);
        }

        private void LoggedOut()
        {
            InvokeJavaScriptCallback(m_loginStatusChangeCallback);
        }

        public void refresh(){
            // Reloads the panel's page through the controller's frame, and does nothing when there
            // is no controller.
            m_sharedViewController?.MainFrame.LoadSharedViewsUrl();
        }

        public void launchHelp(){
            // Opens the help topic identified by this id in the compiled help file.
            var contextHelp = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.ChmFile, "HID_WHAT_IS_SHARED_VIEW");
            contextHelp.Launch();
        }
    }
}
