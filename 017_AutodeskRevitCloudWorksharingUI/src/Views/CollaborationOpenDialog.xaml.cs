/*
 * Shows a progress dialog for opening a model and its linked models, running it on its own STA
 * background thread so the calling thread can keep working while the window stays responsive.
 * Instance creates one shared dialog through CreateModelessWindowWorkerThread, which returns once
 * the object exists; that thread then disables the owner window and shows the dialog. The public
 * update methods can be called from other threads because they queue every UI change through the
 * dialog's Dispatcher, and m_lastModel records which model the download and load bars describe.
 * Full main progress without a reported failure closes the window after a delay. The Closed
 * handler clears the shared instance, runs PostCloseAction and releases any thread blocked in
 * EnsureClosed.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.CloudWorksharing.UI.Utils;
using Autodesk.Revit.CloudWorksharing.UI.Properties;
using Autodesk.Revit.UI;

namespace Autodesk.Revit.CloudWorksharing.UI.Views
{
    /// <summary>
    /// Interaction logic for CollaborationOpenDialog.xaml
    /// </summary>
    public partial class CollaborationOpenDialog : Autodesk.UI.Windows.ChildWindow
    {
        #region member variable

        private const int IDCLOSE = 8;
        /// <summary>
        /// Passed to the Timer as its due time in milliseconds, so an automatic close waits two
        /// seconds.
        /// </summary>
        private const uint DelayTimeToDimissItself = 2000;

        /// <summary>
        /// Assigned on the dialog thread and set back to null in the Closed handler, so
        /// IsDisplaying is true from creation until the window has closed.
        /// </summary>
        private static CollaborationOpenDialog m_instance = null;
        /// <summary>
        /// Recorded only when a new dialog is created; a later call to Instance with a different
        /// handle while a dialog exists does not change it.
        /// </summary>
        private static IntPtr m_hwndParentForInstance = IntPtr.Zero;

        /// <summary>
        /// Set by the Loaded handler. A ManualResetEvent stays signalled, so a wait made after
        /// loading returns at once; m_closed behaves the same way after closing.
        /// </summary>
        private ManualResetEvent m_loaded = new ManualResetEvent(false);
        private ManualResetEvent m_closed = new ManualResetEvent(false);

        private WindowInteropHelper m_windowInteropHelper = null;
        private IntPtr OwnerHandle; // the current window owner handler(use HWND pointer to child window)
        private IntPtr Handle; // the collaboration window handler
        /// <summary>
        /// Invoked on the dialog thread after m_instance is cleared and before m_closed is set.
        /// </summary>
        public Action PostCloseAction; // Action invoked when the dialog is closed
        /// <summary>
        /// Selects the single-user help topic and whether the close button takes focus after a
        /// failure.
        /// </summary>
        public bool isSingleUser;
        #endregion

        /// <summary>
        /// Returns the existing dialog or creates one. Creation blocks only until the constructor
        /// has run, so a caller that needs the window on screen can call EnsureLoaded.
        /// </summary>
        public static CollaborationOpenDialog Instance(IntPtr hwndParent)
        {
            if (m_instance == null)
            {
                m_hwndParentForInstance = hwndParent;
                CreateModelessWindowWorkerThread();
            }

            return m_instance;
        }

        public static bool IsDisplaying()
        {
            return m_instance != null;
        }

        public void SetHostName(string hostName)
        {
            this.Dispatcher.BeginInvoke(new Action(() => 
                {
                    MainMsg.Text = string.Format((string)this.Resources["OpenHost"], hostName);
                    DownloadMsg.Text = string.Format((string)this.Resources["DownloadHost_Pending"], hostName);
                    LoadMsg.Text = string.Format((string)this.Resources["LoadHost"], hostName);
                }
            ));
        }

        /// <summary>
        /// Set by setFailure on the caller's thread, and read both there and on the dialog thread
        /// in UpdateMainProgress.
        /// </summary>
        private bool ErrorHappened
        {
            get;
            set;
        }

        private TroubleshootingExceptionTypes? ExceptionType
        {
            get;
            set;
        }

        /// <summary>
        /// Suppose percent is 100, the bar's Maximum is also 100, and no failure was reported. The
        /// queued action then shows the finished text and starts the two-second close timer. The
        /// caller blocks in EnsureClosed until Closed sets m_closed.
        /// </summary>
        public void UpdateMainProgress(double percent)
        {
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    MainProgress.Value = percent;
                    if (MainProgress.Value == MainProgress.Maximum)
                    {
                        MainMsg.Text = (string)this.Resources["FinishOpen"];
                        if (!ErrorHappened)
                        {
                            CloseWindow(true);
                        }
                    }
                }));
            // This check runs on the calling thread, not on the dialog's dispatcher.
            if (percent == 100 && !ErrorHappened)
            {
                EnsureClosed();
            }
        }

        /// <summary>
        /// Read and written only inside dispatcher actions, so it always reflects the order in
        /// which those actions ran.
        /// </summary>
        private string m_lastModel = null;
        public void UpdateDownloadProgress(bool isHost, bool fullDownload, string name, double percent, double speed, double remainingSize)
        {
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    string format;
                    // A new model name resets the load bar and its message, so that bar never
                    // carries progress over from the previous model.
                    if (m_lastModel == null || !m_lastModel.Equals(name))
                    {
                        format = isHost ? (string)this.Resources["LoadHost"] : (string)this.Resources["LoadLink"];
                        LoadMsg.Text = string.Format(format, name);
                        LoadProgress.Value = LoadProgress.Minimum;
                    }
                    if (fullDownload)
                    {
                        format = isHost ? (string)this.Resources["DownloadHost"] : (string)this.Resources["DownloadLink"];

                    }
                    else
                    {
                        format = isHost ? (string)this.Resources["UpdateHost"] : (string)this.Resources["UpdateLink"];
                    }
                   
                    // The first argument is the model name; speed and remaining size are scaled by
                    // FormatUnit.
                    DownloadMsg.Text = string.Format(format, name, FormatUnit(speed), FormatUnit(remainingSize));
                    DownloadProgress.Value = percent;
                    if (DownloadProgress.Value == DownloadProgress.Maximum)
                    {
                        FinishDownload(isHost);
                    }
                    m_lastModel = name;
                }));
        }

        public void UpdateLoadProgress(bool isHost, string name, double percent)
        {
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    // Load progress for a different model, or for one whose download bar is not
                    // full, first marks the download as finished. This keeps the download bar from
                    // showing partial progress while loading.
                    if (m_lastModel == null || !m_lastModel.Equals(name) || DownloadProgress.Value != DownloadProgress.Maximum)
                    {
                        FinishDownload(isHost);
                    }
                    string format = isHost ? (string)this.Resources["LoadHost"] : (string)this.Resources["LoadLink"];
                    LoadMsg.Text = string.Format(format, name);
                    LoadProgress.Value = percent;
                    m_lastModel = name;
                }));
        }

        public void setFailure()
        {
            // Set at once rather than queued, so a later UpdateMainProgress(100) neither closes
            // the dialog nor blocks the caller.
            ErrorHappened = true;
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    TroubleShootingHelpLink.Visibility = Visibility.Visible;
                    Expander.Visibility = Visibility.Visible;
                    close_btn.Visibility = Visibility.Visible;
                    if (isSingleUser)
                    {
                        close_btn.Focus();
                    }
                }
            ));
        }

        /// <summary>
        /// Read by OnContextHelp; while it is null, the default troubleshooting topic is used.
        /// </summary>
        public void SetErrorType(TroubleshootingExceptionTypes exceptionType)
        {
            ExceptionType = exceptionType;
        }

        public void UpdateErrorMessage(string msg, string detailMsg)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    FailMsg.Text = msg;
                    // A null or empty detail clears DetailMsg, so text from an earlier error is
                    // not left behind.
                    if (!string.IsNullOrEmpty(detailMsg))
                    {
                        DetailMsg.Text = detailMsg;
                    }
                    else
                    {
                        DetailMsg.Text = string.Empty;
                    }
                }
            ));
        }

        public void UpdateTroubleshootHyperlinkText(string msg)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    HelpHyperLinkRun.Text = msg;
                }
            ));
        }

        /// <summary>
        /// Called only from inside dispatcher actions, so it touches the controls on the dialog
        /// thread.
        /// </summary>
        private void FinishDownload(bool isHost)
        {
            DownloadMsg.Text = isHost ? (string)this.Resources["HostDLFin"] : (string)this.Resources["LinkDLFin"];
            DownloadProgress.Value = DownloadProgress.Maximum;
        }

        /// <summary>
        /// Divides by 1024 up to three times and stops at GB, with one decimal place. For example,
        /// 5,000,000 becomes 4882.8 and then 4.77, giving "4.8MB". Values of 1024 or less stay in
        /// bytes, so 1024 gives "1024.0Byte".
        /// </summary>
        private string FormatUnit(double size)
        {
            string unit = "Byte";
            if (size > 1024)
            {
                size /= 1024;
                unit = "KB";
            }
            if (size > 1024)
            {
                size /= 1024;
                unit = "MB";
            }
            if (size > 1024)
            {
                size /= 1024;
                unit = "GB";
            }

            return string.Format("{0:0.0}{1}", size, unit);
        }

        /// <summary>
        /// A delayed close disables and collapses the details expander first. The timer has a
        /// period of 0, so it fires once, after 2000 or 0 ms.
        /// </summary>
        public void CloseWindow(bool delayed = true)
        {
            if (delayed)
            {
                Expander.IsEnabled = false;
                Expander.IsExpanded = false;
            }
            // Kept in a field so that nothing can collect the timer before it fires.
            m_closerTimer = new Timer(timer_Elapsed, null, delayed ? DelayTimeToDimissItself : 0, 0);
        }

        private Timer m_closerTimer;
        /// <summary>
        /// Runs on a thread-pool thread, so Close is queued onto the dialog's dispatcher.
        /// </summary>
        internal void timer_Elapsed(object sender)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Close();
            }));
        }

        internal void EnsureLoaded()
        {
            m_loaded.WaitOne();
        }

        internal void EnsureClosed()
        {
            m_closed.WaitOne();
        }

        private bool? ShowModelessDialog()
        {
            // The owner stays disabled until the Closing handler enables it again.
            NativeMethods.EnableWindow(OwnerHandle, false);
            var helper = new ShowAndWaitHelper(this);
            helper.ShowAndWait();
            return true;
        }

        public static void CreateModelessWindowWorkerThread()
        {
            // The caller's UI culture is copied to the new thread so the dialog's resources are
            // loaded in the same language.
            CultureInfo language = Thread.CurrentThread.CurrentUICulture;

            AutoResetEvent instanceCreated = new AutoResetEvent(false);

            Thread thread = new Thread(() =>
            {
                Thread.CurrentThread.CurrentUICulture = language;

                m_instance = new CollaborationOpenDialog();
                instanceCreated.Set();
                m_instance.ShowModelessDialog();
            });
            // WPF windows require an STA thread. As a background thread, it does not keep the
            // process alive.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            // Blocks until m_instance has been assigned, so Instance never returns null right
            // after creating the dialog.
            instanceCreated.WaitOne();
        }

        private void CollaborationOpenDialog_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr hWnd = m_windowInteropHelper.Handle;
            // Clearing WS_SYSMENU removes the title-bar system menu and close box, leaving the
            // timer and the close button as the ways to close the dialog.
            NativeMethods.SetWindowLong(hWnd, NativeMethods.GWL_STYLE, NativeMethods.GetWindowLong(hWnd, NativeMethods.GWL_STYLE) & ~NativeMethods.WS_SYSMENU);
            m_loaded.Set();
        }

        private void CollaborationOpenDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The owner is enabled again here so it regains input once the dialog goes away.
            NativeMethods.EnableWindow(Handle, false);
            NativeMethods.EnableWindow(OwnerHandle, true);
        }

        private void CollaborationOpenDialog_ExpanderChanged(object sender, RoutedEventArgs e)
        {
            if (Expander.IsExpanded)
            {
                Expander.Header = this.Resources["FewerDetail"] as string;
                ExpanderContents.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                Expander.Header = this.Resources["MoreDetail"] as string;
                ExpanderContents.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void CollaborationOpenDialog_CloseButtonClicked(object sender, RoutedEventArgs e)
        {
            CloseWindow(false);
        }

        protected override bool OnContextHelp()
        {
            ContextualHelp contextualHelp;
            if (isSingleUser)
            {
                // Single-user sessions always use their own help topic, whatever ExceptionType
                // holds.
                contextualHelp = new ContextualHelp(ContextualHelpType.Url, Properties.Resources.String_SingleUserTroubleShootingResourceId);
            }
            else
            {
                switch (ExceptionType)
                {
                    case TroubleshootingExceptionTypes.ModelCorrupted:
                        contextualHelp = new ContextualHelp(ContextualHelpType.Url, Properties.Resources.String_Revit_ModelCorrupted_ResourceId);
                        break;
                    case TroubleshootingExceptionTypes.RevitServerCommunication:
                        contextualHelp = new ContextualHelp(ContextualHelpType.Url, Properties.Resources.String_Revit_InternetConnectionIssue_ResourceId);
                        break;
                    default:
                        contextualHelp = new ContextualHelp(ContextualHelpType.Url, Properties.Resources.TroubleShootingHelpResourceId);
                        break;
                }
            }
            contextualHelp.Launch();
            return true;
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Alt combinations arrive as system keys, so SystemKey is checked. Swallowing Alt+F4
            // stops the user from closing the dialog from the keyboard.
            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Alt && e.SystemKey == System.Windows.Input.Key.F4)
            {
                e.Handled = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        private void CollaborationOpenDialog_Closed(object sender, EventArgs e)
        {
            // Cleared first so IsDisplaying returns false and a new Instance call builds a fresh
            // dialog before waiters resume.
            m_instance = null;
            PostCloseAction.Invoke();
            m_closed.Set();
        }
    }

    #region helper class

    /// <summary>
    /// Pairs a UI culture with an owner window handle.
    /// </summary>
    class SWCInfo
    {
        public CultureInfo m_cultureInfo;
        public IntPtr m_ownerHandle;

        public SWCInfo(CultureInfo info, IntPtr handle)
        {
            m_cultureInfo = info;
            m_ownerHandle = handle;
        }
    }
    #endregion
}
