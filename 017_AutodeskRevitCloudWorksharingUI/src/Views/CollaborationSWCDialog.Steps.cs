/*
 * Drives the synchronize dialog's progress rows through four steps: save to local, reload latest,
 * save to central and save to local again. m_newStep holds the step the operation last reported
 * and m_curStep the row now shown. The current row's handler either updates that row, when the
 * report is for it, or finishes it and moves m_curStep to the reported step, whose handler then
 * runs. m_failed decides whether finished rows show the done or the failed mark, and at End
 * ShowResult picks the message by the static dialog mode.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Autodesk.Revit.CloudWorksharing.UI.Properties;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.CloudWorksharing.UI.Views
{
    /// <summary>
    /// The rows of the synchronize dialog: each step's row spins while it runs and shows finished or
    /// failed once the operation moved past it.
    /// </summary>
    public partial class CollaborationSWCDialog
    {
        /// <summary>
        /// What the worker thread that shows the dialog needs: the host thread's UI culture and the
        /// host window that owns the dialog.
        /// </summary>
        private class SWCInfo
        {
            public readonly CultureInfo m_cultureInfo;
            public readonly IntPtr m_ownerHandle;

            public SWCInfo(CultureInfo cultureInfo, IntPtr ownerHandle)
            {
                m_cultureInfo = cultureInfo;
                m_ownerHandle = ownerHandle;
            }
        }

        /// <summary>
        /// Both steps start out equal, so the first progress report is measured against the step
        /// the dialog was opened at.
        /// </summary>
        private CollaborationSWCDialog(SWCStep step, IntPtr ownerHandle)
        {
            InitializeComponent();
            m_curStep = step;
            m_newStep = step;
            OwnerHandle = ownerHandle;
            // The owner is set before EnsureHandle creates the native window, so the host window
            // owns the dialog from creation, and Handle is ready for the user32 calls before the
            // dialog is shown.
            m_windowInteropHelper = new WindowInteropHelper(this) { Owner = ownerHandle };
            Handle = m_windowInteropHelper.EnsureHandle();

            // The mode is a static field shared by every instance, so it must be set before the
            // dialog is built; the default synchronize mode leaves the progress text as it is.
            switch (sDlgUsingMode)
            {
                case DialogUsingMode.Converting:
                    Title = Properties.Resources.EnableWorksharingTitle;
                    ProgressText.Text = Properties.Resources.EnableWorksharingStep;
                    break;
                case DialogUsingMode.SaveToCloud:
                    Title = Properties.Resources.SaveToCloudProgressWindowTitle;
                    ProgressText.Text = Properties.Resources.SaveToCloudStep;
                    break;
                default:
                    Title = Properties.Resources.SWCWindowTitle;
                    break;
            }
            Step1.Text = Properties.Resources.SWCStepSaveToLocal;
            Step2.Text = Properties.Resources.SWCStepReloadLatest;
            Step3.Text = Properties.Resources.SWCStepSaveToCentral;
            // The fourth row is the second save to local and reuses the first row's text.
            Step4.Text = Properties.Resources.SWCStepSaveToLocal;
            close_btn.Content = Properties.Resources.STR_OK;
        }

        private void InitProgress()
        {
            // Each run starts with no retries, no merge seen and every bar empty.
            m_retry = 0;
            m_regen = false;
            Prog_STLBefore.Value = Prog_RL.Value = Prog_STC.Value = Prog_STLAfter.Value = 0;
            // The first progress event already names its step: the rows before it are passed over.
            m_curStep = m_newStep == SWCStep.Start ? SWCStep.STLBefore : m_newStep;
            HandleCurrentStep();
        }

        private void HandleCurrentStep()
        {
            switch (m_curStep)
            {
                case SWCStep.STLBefore:
                    HandleSTLBefore();
                    break;
                case SWCStep.RL:
                    HandleRL();
                    break;
                case SWCStep.STC:
                    HandleSTC();
                    break;
                case SWCStep.STLAfter:
                    HandleSTLAfter();
                    break;
            }
        }

        private void HandleSTLBefore()
        {
            if (m_newStep == SWCStep.STLBefore)
            {
                // The bar is full once the save reports it is finished and half full before that;
                // the row itself is only finished when a later step is reported.
                Prog_STLBefore.Value = (m_args as DocumentSaveToLocalProgressChangedEventArgs)?.SaveToLocalFinished == true ? 1 : 0.5;
                Status_STLBefore.Text = m_args?.Location ?? string.Empty;
                return;
            }
            // Reached once another step is reported. MoveToNewStep jumps straight to that step, so
            // if save to central is reported next, the reload row is neither updated nor finished.
            FinishRow(Prog_STLBefore, image1_spin, image1_fin, image1_can);
            MoveToNewStep();
        }

        private void HandleRL()
        {
            if (m_newStep == SWCStep.RL)
            {
                var reload = m_args as DocumentReloadLatestProgressChangedEventArgs;
                // Arguments of any other type count as not merging.
                m_regen = reload != null && reload.IsMerging;
                // Until merging starts, the reload has the first half of its bar.
                if (!m_regen)
                {
                    Prog_RL.Value = RegenPercent / 2;
                }
                Status_RL.Text = reload?.Location ?? string.Empty;
                return;
            }
            FinishRow(Prog_RL, image2_spin, image2_fin, image2_can);
            MoveToNewStep();
        }

        private void HandleSTC()
        {
            if (m_newStep == SWCStep.STC)
            {
                // Save to central reports no fraction, so its bar sits at half until another step
                // is reported.
                Prog_STC.Value = 0.5;
                Status_STC.Text = m_args?.Location ?? string.Empty;
                return;
            }
            // A report going back from save to central to reload is a retry, not a failure.
            // Example: the second retry shows the retry text with 2, empties both bars, and the
            // reload row runs again.
            if (m_newStep == SWCStep.RL)
            {
                // The central changed while saving to it: the latest changes are reloaded again.
                m_retry++;
                Retry.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.SWCRetry, m_retry);
                Retry.Visibility = Visibility.Visible;
                Prog_RL.Value = 0;
                Prog_STC.Value = 0;
                m_curStep = SWCStep.RL;
                HandleRL();
                return;
            }
            FinishRow(Prog_STC, image3_spin, image3_fin, m_failed ? image3_can : image3_warn);
            MoveToNewStep();
        }

        private void HandleSTLAfter()
        {
            if (m_newStep == SWCStep.STLAfter)
            {
                var saveToLocal = m_args as DocumentSaveToLocalProgressChangedEventArgs;
                Prog_STLAfter.Value = saveToLocal != null && saveToLocal.SaveToLocalFinished ? 1 : 0.5;
                Status_STLAfter.Text = saveToLocal?.Location ?? string.Empty;
                // Until a finished save-to-local report arrives the row keeps going; a finished
                // report falls through and ends the run at once, as does a report of any other
                // step.
                if (saveToLocal == null || !saveToLocal.SaveToLocalFinished)
                {
                    return;
                }
            }
            FinishRow(Prog_STLAfter, image4_spin, image4_fin, image4_can);
            // End is set here directly rather than through MoveToNewStep, since this is the last
            // row.
            m_curStep = SWCStep.End;
            ShowResult();
        }

        /// <summary>
        /// Moves on to the step the operation reported, running its row's handler; the end shows the result.
        /// </summary>
        private void MoveToNewStep()
        {
            m_curStep = m_newStep;
            // At End no row is left to handle, so ShowResult runs instead of a handler.
            if (m_curStep == SWCStep.End)
            {
                ShowResult();
            }
            else
            {
                HandleCurrentStep();
            }
        }

        private void FinishRow(ProgressBar progress, Image spin, Image finished, Image failed)
        {
            // The spinner is hidden either way; a failed row keeps its bar where it stopped, a
            // finished row gets a full bar.
            spin.Visibility = Visibility.Collapsed;
            if (m_failed)
            {
                failed.Visibility = Visibility.Visible;
            }
            else
            {
                progress.Value = 1;
                finished.Visibility = Visibility.Visible;
            }
        }

        private void ShowResult()
        {
            // A collected message counts as failure for the result even when m_failed is false,
            // while the rows were marked by m_failed alone.
            bool failed = m_failed || m_hasMsg;
            switch (sDlgUsingMode)
            {
                case DialogUsingMode.Converting:
                    (failed ? fail_msg : success_msg).Text = failed ? Properties.Resources.EnableWorksharingFailureMessage : Properties.Resources.EnableWorksharingSuccessMessage;
                    HelpHyperLinkRun.Text = Properties.Resources.EnableWorksharingTroubleShootingHelpMessage;
                    break;
                case DialogUsingMode.SaveToCloud:
                    (failed ? fail_msg : success_msg).Text = failed ? Properties.Resources.SaveToCloudFailureMessage : Properties.Resources.SaveToCloudSuccessMessage;
                    HelpHyperLinkRun.Text = Properties.Resources.SaveToCloudTroubleShootingHelpMessage;
                    break;
                default:
                    (failed ? fail_msg : success_msg).Text = failed ? Properties.Resources.CollaborationFailedMessage : Properties.Resources.SWCSuccessMessage;
                    HelpHyperLinkRun.Text = Properties.Resources.SaveToCloudTroubleShootingHelpMessage;
                    break;
            }
            (failed ? fail_msg : success_msg).Visibility = Visibility.Visible;
            // The troubleshooting link appears only when the result is a failure.
            TroubleShootingHelpLink.Visibility = failed ? Visibility.Visible : Visibility.Collapsed;
        }

        internal void ShowCloseButton()
        {
            close_btn.Visibility = Visibility.Visible;
            NativeMethodsEnableSelf();
        }

        private void NativeMethodsEnableSelf()
        {
            // The dialog takes input again, so the user can read the failure and close it.
            Utils.NativeMethods.EnableWindow(Handle, true);
        }

        private void OnHelpClick(object sender, RoutedEventArgs e)
        {
            OnContextHelp();
        }
    }
}
