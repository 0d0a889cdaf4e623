/*
 * Shows a progress window for cloud-model synchronization and runs it on its own STA thread. The
 * static handlers that register subscribes receive Revit's synchronizing, progress, synchronized
 * and closing events on Revit's thread. They copy each event into the single live instance through
 * InitArgs, then queue the display update onto the window's Dispatcher with BeginInvoke. While a
 * sync runs, task dialogs whose ids are in the allowed set are suppressed and their message is
 * shown in this window instead. The Revit main window stays disabled while the dialog is up, and
 * an AutoResetEvent created on load and set on close lets Revit's thread block until the window is
 * gone.
 */
using Autodesk.Revit.CloudWorksharing.UI.DataOperations;
using Autodesk.Revit.CloudWorksharing.UI.Utils;
using Autodesk.Revit.CloudWorksharing.UI.Views;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using RevitUI = Autodesk.Revit.UI;

namespace Autodesk.Revit.CloudWorksharing.UI.Views
{
    /// <summary>
    /// Interaction logic for CollaborationSWCDialog.xaml
    /// </summary>
    public partial class CollaborationSWCDialog : Autodesk.UI.Windows.ChildWindow
    {
        const int IDCLOSE = 8;

        /// <summary>
        /// Fraction of the reload-latest bar reserved before open-merge progress begins, so
        /// open-merge progress p maps to 0.5 + p * 0.5 (p = 0.4 gives 0.7).
        /// </summary>
        const double RegenPercent = 0.5;

        /// <summary>
        /// Store result of dialog.
        /// </summary>
        bool? ModalDialogResult;

        /// <summary>
        /// Native handle of the Revit main window passed in at creation; it is disabled on every
        /// progress update and re-enabled when the window closes or its close button is pressed.
        /// </summary>
        IntPtr OwnerHandle;
        IntPtr Handle;

        /// <summary>
        /// Phases in the order a sync reports them; m_newStep is the phase of the latest event as
        /// set by InitArgs, while m_curStep is the phase the window is currently showing.
        /// </summary>
        enum SWCStep
        {
            Start,
            STLBefore,
            RL,
            STC,
            STLAfter,
            End,
        }

        SWCStep m_curStep;
        SWCStep m_newStep;
        int m_retry;

        double m_finishedSize;
        double m_totalSize;

        /// <summary>
        /// Open-merge progress is drawn only while this is set and the current step is RL.
        /// </summary>
        bool m_regen;
        /// <summary>
        /// Set by ShowErrorMessage; at End it keeps the window open with a close button instead of
        /// auto-closing.
        /// </summary>
        bool m_hasMsg;
        bool m_failed; // used for failed case of synchronize with central - conflict resolution/file sync

        /// <summary>
        /// New args object built from the latest progress event so the window thread can read it
        /// after the handler returns; null after the final synchronized event.
        /// </summary>
        Autodesk.Revit.DB.Events.WorksharedOperationProgressChangedEventArgs m_args;
        /// <summary>
        /// The timer is held in a field so it stays referenced until its one-shot callback runs.
        /// </summary>
        Timer m_closerTimer; // Used to close dialog.

        /// <summary>
        /// Interop helper to find the window of Revit.
        /// </summary>
        WindowInteropHelper m_windowInteropHelper;

        /// <summary>
        /// Created in Loaded, set and cleared in Closed; EnsureDialogClosed waits on it.
        /// </summary>
        AutoResetEvent m_close;
        /// <summary>
        /// The one live window; null means none is showing, and the static handlers then ignore
        /// progress.
        /// </summary>
        static CollaborationSWCDialog m_instance = null;
        /// <summary>
        /// Lets the creating thread wait until the worker thread has assigned m_instance.
        /// </summary>
        static AutoResetEvent m_event = new AutoResetEvent(false);

        /// <summary>
        /// This hash set is for validation of allowed task dialog id to avoid override unexpected dialog from server.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<string> mAllowedTaskDialogId =
                                                    new System.Collections.Generic.HashSet<string>() {
            "TaskDialog_Operation_Could_Not_Be_Completed",
            "TaskDialog_Operate_Rollback_Incompatible_Model",
            "TaskDialog_Cloud_Model_Not_Found",
            "TaskDialog_Local_Model_Incompatible_With_Cloud_Model",
            "TaskDialog_Unauthorized_To_Access_Resource",
            "TaskDialog_Cannot_Access_Model",
            "TaskDialog_Unauthenticated_User",
            "TaskDialog_No_Autodesk_360_Connection",
            "TaskDialog_Cannot_Save_Local_File",
            "TaskDialog_Central_Model_Not_Found",
            "TaskDialog_Local_File_Incompatible_With_Central_Model",
            "TaskDialog_Cannot_Synchronize_Local_File_With_Central_Relinquish",
            "TaskDialog_Cannot_Synchronize_Local_File_with_Central",
            "TaskDialog_Cannot_Synchronize_with_the_Central_Model",
            "TaskDialog_Central_Model_Path_Invalid",
            "TaskDialog_Central_or_Local_File_Error",
            "TaskDialog_Changes_Not_Saved_to_Local_File",
            "TaskDialog_Conflict_Between_Local_And_Central_Models",
            "TaskDialog_File_Incompatibility_Issues",
            "TaskDialog_Found_Ghost_Slaves_After_Merge",
            "TaskDialog_Found_Ghost_Slaves_Before_Merge",
            "TaskDialog_Linked_File_Cannot_Be_Saved",
            "TaskDialog_Local_File_Incompatible_with_Central_Model",
            "TaskDialog_Local_File_Not_Synchronized",
            "TaskDialog_Local_File_Resides_in_Central_Model_Location",
            "TaskDialog_Workset_File_Already_Exists"
        };


        /// <summary>
        /// Store registered uiapplication.
        /// </summary>
        static RevitUI.UIControlledApplication sUIControlledApp;

        /// <summary>
        /// RL relevant progress handler
        /// </summary>
        private static RLOpenMergeProgressHandler sRLOpenMergeHandler;

        /// <summary>
        /// Chosen when a sync starts; it picks the help topic, the close delay and whether
        /// SyncToCentral is hidden on failure.
        /// </summary>
        private enum DialogUsingMode
        {
            SaveToCloud, // solo
            Converting,     // enable work sharing
            SWC,     // synchronized with central
        }

        /// <summary>
        /// The parameter mean whether the SWC dialog is used to "save to cloud", "enable worksharing" or "synchronize with central".
        /// </summary>
        private static DialogUsingMode sDlgUsingMode = DialogUsingMode.SaveToCloud;

        /// <summary>
        /// Registers UIControlledApplication in this assembly.
        /// </summary>
        /// <param name="revitApp"></param>
        internal static void register(RevitUI.UIControlledApplication revitApp)
        {
            // Stored before subscribing because every handler below reads it.
            sUIControlledApp = revitApp;
            revitApp.ControlledApplication.DocumentSynchronizingWithCentral += handle_DocumentSynchronizingWithCentral;
            revitApp.ControlledApplication.WorksharedOperationProgressChanged += handle_DocumentSWCProgressChanged;
            revitApp.ControlledApplication.DocumentSynchronizedWithCentral += handle_DocumentSynchronizedWithCentral;
            revitApp.ControlledApplication.DocumentClosing += handle_DocumentClosing;
            // The handler reports open-merge progress as a fraction to
            // UpdateRLOpenMergeProgress_static.
            sRLOpenMergeHandler = new RLOpenMergeProgressHandler(revitApp.getUIApplication().Application, UpdateRLOpenMergeProgress_static);
        }

        /// <summary>
        /// It's SWC progress dialog's responsibility to show progress of synchronization.
        /// </summary>
        private static void handle_DocumentSynchronizingWithCentral(object sender, DocumentSynchronizingWithCentralEventArgs args)
        {
            // Only cloud models get this dialog; other syncs pass through untouched.
            if (args.Document.IsModelInCloud)
            {
                // EnableCloudWorksharing means Converting; otherwise a workshared document means
                // SWC, and a non-workshared one means SaveToCloud.
                if (args.Options.EnableCloudWorksharing)
                {
                    // Converting.
                    sDlgUsingMode = DialogUsingMode.Converting;
                }
                else
                {
                    // Sync to central or solo.
                    sDlgUsingMode = args.Document.IsWorkshared ? DialogUsingMode.SWC : DialogUsingMode.SaveToCloud;
                }
                // ShowProgress returns only once the instance exists, so the dialog hook
                // subscribed next can always reach m_instance; it is unsubscribed in the
                // synchronized handler.
                ShowProgress();
                sUIControlledApp.DialogBoxShowing += handle_DialogBoxShowing;
            }
        }

        /// <summary>
        /// Handle changing notification.
        /// </summary>
        private static void handle_DocumentSWCProgressChanged(object sender, WorksharedOperationProgressChangedEventArgs args)
        {
            // Forwarded for every document; UpdateProgress does nothing while no window exists.
            UpdateProgress(args);
        }

        private static void handle_DocumentSynchronizedWithCentral(object sender, DocumentSynchronizedWithCentralEventArgs args)
        {
            if (args.Document.IsModelInCloud)
            {
                // The final event moves the window to End before task dialogs are allowed to show
                // normally again.
                UpdateProgress(args);
                sUIControlledApp.DialogBoxShowing -= handle_DialogBoxShowing;
            }
        }

        private static void handle_DialogBoxShowing(object sender, DialogBoxShowingEventArgs args)
        {
            if (args is TaskDialogShowingEventArgs)
            {
                TaskDialogShowingEventArgs tds_args = (args as TaskDialogShowingEventArgs);
                // Dialogs with other ids are left to display as usual.
                if (mAllowedTaskDialogId.Contains(tds_args.DialogId))
                {
                    // Sets m_hasMsg on the window thread, so at End the window waits for the user
                    // instead of closing itself.
                    UpdateErrorMessage(tds_args.Message);
                    // Press close button, prevent task dialog from display.
                    tds_args.OverrideResult((int)RevitUI.TaskDialogResult.Close);
                }
            }
        }

        private static void handle_DocumentClosing(object sender, DocumentClosingEventArgs args)
        {
            if (args.Document.IsModelInCloud)
            {
                // Blocks Revit's thread until the window has closed, so the document does not
                // close under an open progress window.
                m_instance?.EnsureDialogClosed();
            }
        }

        private static void ShowProgress()
        {
            // At most one window at a time; a second start while one exists reuses it.
            if (m_instance is null)
            {
                CreateModelessWindowWorkerThread();
            }
        }

        private static void UpdateProgress(RevitAPIEventArgs args)
        {
            if (m_instance != null)
            {
                Utils.NativeMethods.EnableWindow(m_instance.OwnerHandle, false);
                // State is set here on Revit's thread before the display update is queued, so the
                // queued update sees this event's step and status.
                m_instance.InitArgs(args);

                // BeginInvoke does not wait, so Revit's thread continues at once.
                m_instance.Dispatcher.BeginInvoke(
                           new System.Action(() =>
                           {
                               m_instance.UpdateProgress();
                           }));

                // After the operation has finished successfully, wait to close until the main synchronization dialog has closed.
                if (m_instance != null && m_instance.Succeed())
                {
                    m_instance?.EnsureDialogClosed();
                }
            }
        }

        private static void UpdateRLOpenMergeProgress_static(double progress)
        {
            if (m_instance != null)
            {
                Utils.NativeMethods.EnableWindow(m_instance.OwnerHandle, false);

                m_instance.Dispatcher.BeginInvoke(
                           new System.Action(() =>
                           {
                               m_instance.UpdateRLOpenMergeProgress(progress);
                           }));
            }
        }

        private static void UpdateErrorMessage(string msg)
        {
            // Reached only while the dialog hook is subscribed, that is after ShowProgress has
            // created the instance.
            m_instance.Dispatcher.BeginInvoke(
                           new System.Action(() =>
                           {
                               m_instance.ShowErrorMessage(msg);
                           }));
        }

        private void EnsureDialogClosed()
        {
            // Returns at once if the window has not loaded yet or has already closed, because
            // m_close is null then.
            m_close?.WaitOne();
        }

        /// <summary>
        /// Each branch sets m_failed from the event's status, so it reflects only the latest event:
        /// a failed save-to-local followed by a successful reload leaves it false. Unrecognized
        /// args change nothing.
        /// </summary>
        void InitArgs(RevitAPIEventArgs args)
        {
            if (args is DocumentSaveToLocalProgressChangedEventArgs)
            {
                DocumentSaveToLocalProgressChangedEventArgs stlArgs = args as DocumentSaveToLocalProgressChangedEventArgs;

                if (stlArgs.Status == RevitAPIEventStatus.Succeeded)
                {
                    m_failed = false;
                }
                else
                {
                    m_failed = true;
                }

                m_args = new DocumentSaveToLocalProgressChangedEventArgs(stlArgs);

                // The same event type is sent both before and after the save to central, and this
                // flag tells them apart.
                if (stlArgs.BeforeSaveToCentral)
                {
                    m_newStep = SWCStep.STLBefore;
                }
                else
                {
                    m_newStep = SWCStep.STLAfter;
                }
            }
            else if (args is DocumentReloadLatestProgressChangedEventArgs)
            {
                DocumentReloadLatestProgressChangedEventArgs rlArgs = args as DocumentReloadLatestProgressChangedEventArgs;

                if (rlArgs.Status == RevitAPIEventStatus.Succeeded)
                {
                    m_failed = false;
                }
                else
                {
                    m_failed = true;
                }

                m_args = new DocumentReloadLatestProgressChangedEventArgs(rlArgs);
                m_newStep = SWCStep.RL;
            }
            else if (args is DocumentSaveToCentralProgressChangedEventArgs)
            {
                DocumentSaveToCentralProgressChangedEventArgs stcArgs = args as DocumentSaveToCentralProgressChangedEventArgs;

                if (stcArgs.Status == RevitAPIEventStatus.Succeeded)
                {
                    m_failed = false;
                }
                else
                {
                    m_failed = true;
                }

                m_args = new DocumentSaveToCentralProgressChangedEventArgs(stcArgs);
                m_newStep = SWCStep.STC;
            }
            else if (args is DocumentSynchronizedWithCentralEventArgs)
            {
                DocumentSynchronizedWithCentralEventArgs eventArgs = args as DocumentSynchronizedWithCentralEventArgs;

                if (eventArgs.Status == RevitAPIEventStatus.Succeeded)
                {
                    m_failed = false;
                }
                else
                {
                    m_failed = true;
                }
                // The final event carries no size or progress data.
                m_args = null;
                m_newStep = SWCStep.End;
            }
        }

        /// <summary>
        /// True when nothing failed and no message was shown, and either step is End, or both are
        /// STLAfter and saving to local has finished. For example, current STC with new End gives
        /// true, but any suppressed task dialog makes it false.
        /// </summary>
        bool Succeed()
        {
            if (m_failed == false && m_hasMsg == false)
            {
                if (m_curStep == SWCStep.End || m_newStep == SWCStep.End)
                {
                    return true;
                }
                else if (m_curStep == SWCStep.STLAfter && m_newStep == SWCStep.STLAfter)
                {
                    // Only the save-to-local branch of InitArgs sets STLAfter, so m_args holds
                    // that type here.
                    DocumentSaveToLocalProgressChangedEventArgs stlArgs = m_args as DocumentSaveToLocalProgressChangedEventArgs;
                    if (stlArgs.SaveToLocalFinished)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs on the window thread. Exceptions are only traced so that the finally block still
        /// settles the End state.
        /// </summary>
        void UpdateProgress()
        {
            try
            {
                switch (m_curStep)
                {
                    case SWCStep.Start:
                        InitProgress();
                        break;
                    default:
                        HandleCurrentStep();
                        break;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            finally
            {
                // If the final event arrived but the window never reached End, record it in the
                // journal and force End so the window still closes or offers its close button.
                if (m_newStep == SWCStep.End && m_curStep != SWCStep.End)
                {
                    // Exception occurs
                    string msg = string.Format("Error happened in above code logic, 'Synchronizing with central' operation is finished, but SWC progress dialog's current step is {0}.", m_curStep.ToString());

                    if (sUIControlledApp != null && sUIControlledApp.ControlledApplication != null)
                    {
                        sUIControlledApp.ControlledApplication.WriteJournalComment(msg, true);
                    }
                    m_curStep = SWCStep.End;
                }

                if (m_curStep == SWCStep.End)
                {
                    // A failure or a suppressed message leaves the window open for the user; a
                    // clean finish starts the timed close.
                    if (m_hasMsg || m_failed)
                    {
                        m_instance.ShowCloseButton();

                        // SyncToCentral is kept visible only in sync-with-central mode.
                        if (sDlgUsingMode != DialogUsingMode.SWC)
                        {
                            SyncToCentral.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        m_instance.CloseWindow();
                    }
                }
            }
        }

        private void UpdateRLOpenMergeProgress(double progress)
        {
            // Other steps and calls made before regeneration ignore open-merge progress.
            if (m_curStep == SWCStep.RL && m_regen)
            {
                double checkerBaseProgress = RegenPercent;
                double checkerLoadingProgress = progress * RegenPercent;

                Prog_RL.Value = checkerBaseProgress + checkerLoadingProgress;
            }
        }

        private void ShowErrorMessage(string msg)
        {
            FailDetailMsg.Text = msg;
            m_hasMsg = true;
        }

        /// <summary>
        /// Divides by 1024 at most three times while the value exceeds 1024: 5,000,000 becomes
        /// 4882.8 KB, then "4.8MB". Exactly 1024 stays "1024.0Byte" because the test is strict.
        /// </summary>
        private string FormatUnit(double size)
        {
            string unit = "Byte";
            if (size > 1.0 * 1024)
            {
                size = size / 1024.0;
                unit = "KB";
            }

            if (size > 1.0 * 1024)
            {
                size = size / 1024.0;
                unit = "MB";
            }

            if (size > 1.0 * 1024)
            {
                size = size / 1024.0;
                unit = "GB";
            }
            return string.Format("{0:0.0}{1}", size, unit);
        }

        /// <summary>
        /// Picks a help topic by mode and always reports the request handled, even if no topic
        /// matched.
        /// </summary>
        protected override bool OnContextHelp()
        {
            RevitUI.ContextualHelp help = null;
            if (sDlgUsingMode == DialogUsingMode.SWC)
            {
                help = new RevitUI.ContextualHelp(RevitUI.ContextualHelpType.ContextId, "HID_C4R_TROUBLESHOOTING_SWC");
            }
            else if (sDlgUsingMode == DialogUsingMode.SaveToCloud)
            {
                help = new RevitUI.ContextualHelp(RevitUI.ContextualHelpType.ContextId, "HID_SINGLEUSER_TROUBLESHOOTING_STC");
            }
            else if (sDlgUsingMode == DialogUsingMode.Converting)
            {
                help = new RevitUI.ContextualHelp(RevitUI.ContextualHelpType.ContextId, "HID_ENABLEWORKSHARING_TROUBLESHOOTING_STC");
            }

            if (help != null)
            {
                help.Launch();
            }
            return true;
        }

        internal void CloseWindow()
        {
            // Closes dialog after 2 seconds, stop thread before window closes.
            m_windowInteropHelper.Owner = OwnerHandle;

            // For replaying journal, we don't need wait. Tasks after progress dialog depend on finishing close the progress dialog immediately.
            int timeout = (sDlgUsingMode == DialogUsingMode.Converting || RevitUI.BrowserUtility.IsJournalReplaying()) ? 0 : 2000; // After update successful for 2 seconds, close window.
            // Period 0 makes the timer fire once, on a thread-pool thread.
            m_closerTimer = new System.Threading.Timer(new TimerCallback(timer_Elapsed), null, timeout, 0);
        }

        internal void timer_Elapsed(object sender)
        {
            // If m_instance is not equal null, it has two post activity. 
            // Use m_instance to specify the created window is different with the updated one.
            if (m_instance != null)
            {
                // Close must run on the window's own thread, so it is queued to its Dispatcher.
                m_instance.Dispatcher.BeginInvoke(
                           new System.Action(() =>
                           {
                               m_instance.Close();
                           }));
            }
        }

        private bool? ShowModelessDialog()
        {
            // Disable Revit while running another modality-less dialog.
            // Allow user to see and move other components(for example, they can drag hyperlink window from tab to new Window). 
            NativeMethods.EnableWindow(OwnerHandle, false);

            // Runs on the worker thread after m_instance is published and returns the stored
            // result.
            ShowAndWaitHelper dlg = new ShowAndWaitHelper(this);
            dlg.ShowAndWait();

            return ModalDialogResult;
        }

        /// <summary>
        /// Create a worker thread and show window in it.
        /// </summary>
        public static void CreateModelessWindowWorkerThread()
        {
            // Read on the calling thread and passed to the worker thread together with the UI
            // culture.
            IntPtr ownerHandle = sUIControlledApp.MainWindowHandle;

            Thread newWindowThread = new Thread(new ParameterizedThreadStart(WindowWorkerThread));
            // WPF windows need an STA thread; as a background thread it does not keep the process
            // alive.
            newWindowThread.SetApartmentState(ApartmentState.STA);
            newWindowThread.IsBackground = true;
            // Passing the caller's UI culture keeps the window's resources in Revit's language.
            newWindowThread.Start(new SWCInfo(Thread.CurrentThread.CurrentUICulture,
                                              ownerHandle
                                             ));
            // Released by WindowWorkerThread right after m_instance is assigned.
            m_event.WaitOne();
        }

        /// <summary>
        /// Worker thread that creates and shows the window.
        /// </summary>
        private static void WindowWorkerThread(object arg)
        {
            //Get the culture info from arg, and set it to Thread;
            SWCInfo info = arg as SWCInfo;
            Thread.CurrentThread.CurrentUICulture = info.m_cultureInfo;

            // Built on the worker thread so the window's Dispatcher belongs to this thread.
            m_instance = new CollaborationSWCDialog(SWCStep.Start, info.m_ownerHandle);

            // Released before showing, because the creating thread only needs the instance to
            // exist.
            m_event.Set();

            m_instance.ShowModelessDialog();
        }

        private void CollaborationSWCDialog_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr dlgHandle = m_windowInteropHelper.Handle;
            // Clearing WS_SYSMENU removes the title-bar system menu and its close box. Together
            // with the Alt+F4 check, the window can only close through code or its close button.
            NativeMethods.SetWindowLong(dlgHandle, NativeMethods.GWL_STYLE,
                     NativeMethods.GetWindowLong(dlgHandle, NativeMethods.GWL_STYLE) & ~NativeMethods.WS_SYSMENU);

            // Created only once loaded, so EnsureDialogClosed does not wait on a window that never
            // loaded.
            m_close = new AutoResetEvent(false);
        }

        private void CollaborationSWCDialog_Closing(object sender, CancelEventArgs e)
        {
            NativeMethods.EnableWindow(Handle, false);

            // Revit takes input again once the progress window goes away.
            NativeMethods.EnableWindow(OwnerHandle, true);
        }

        private void CollaborationSWCDialog_Closed(object sender, EventArgs e)
        {
            // Wakes a Revit thread waiting in EnsureDialogClosed before the handle is dropped.
            m_close.Set();
            m_close = null;
            m_instance = null; // error window's communication with revit, only can do this closed event of window.
           
        }

        /// <summary>
        /// Close this window.
        /// </summary>
        private void CollaborationSWCDialog_CloseButtonClicked(object sender, RoutedEventArgs e)
        {
            NativeMethods.EnableWindow(Handle, false);

            NativeMethods.EnableWindow(OwnerHandle, true);

            // Invoked by close button, this window will be hidden first.
            // And the handle of window will be released normally when revit exit.
            if (m_instance != null)
            {
                // Hiding does not raise Closed; clearing m_instance makes later events skip this
                // window, and the next sync creates a new one.
                m_instance.Hide();
                m_instance = null; // To avoid potential thread-safe issue.
            }
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Do nothing on alt+F4. Alt+F4 cannot fire close button click event.
            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Alt && e.SystemKey == System.Windows.Input.Key.F4)
            {
                e.Handled = true;
                return;
            }

            base.OnKeyDown(e);
        }
    }
}
