/*
 * Shows the progress, success and failure pop-ups of one shared view, each marshalled
 * synchronously onto the panel's dispatcher so pipeline threads can call in. Only one processing
 * dialog exists per instance. Later stage calls reuse it, and completion or error hides it before
 * showing a new dialog. Its Cancel both signals the pipeline's token and asks the main frame to
 * drop the upload named by the stored id.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;

namespace SharedViews
{
    /// <summary>
    /// The pop-up notices of one shared view on the panel's thread: one processing notice that follows the stages (its Cancel
    /// stops the pipeline and the upload), then the completed or the error notice in its place.
    /// </summary>
    public class NotificationHelper
    {
        private readonly string m_displayName;
        private readonly Dispatcher m_dispatcher;
        /// <summary>
        /// This is shared with the pipeline. Cancel triggers this source and never creates its own.
        /// </summary>
        private readonly CancellationTokenSource m_cancellationTokenSource;
        private readonly string m_uploadId;
        // Kept as objects: WPF types, and a runtime without WPF could not load this class otherwise.
        private readonly object m_mainFrame;
        private object m_inProcessingDialog;

        public NotificationHelper(string displayName, Dispatcher dispatcher, CancellationTokenSource cancellationTokenSource, string uploadId, SharedViewsFrame mainFrame)
        {
            m_displayName = displayName;
            m_dispatcher = dispatcher;
            m_cancellationTokenSource = cancellationTokenSource;
            m_uploadId = uploadId;
            m_mainFrame = mainFrame;
        }

        public void NotifyInProcessing(ProcessingStage stage)
        {
            m_dispatcher.Invoke(() =>
            {
                // The pattern fails while the field is null, so the first call builds the dialog
                // and subscribes Cancel once. Later calls only change the text.
                if (!(m_inProcessingDialog is InProcessingNotificationDialog dialog))
                {
                    dialog = new InProcessingNotificationDialog { DisplayName = m_displayName };
                    dialog.onCancelEvent += Cancel;
                    m_inProcessingDialog = dialog;
                }
                dialog.Description = StageText(stage);
                dialog.Show();
            });
        }

        public void NotifyCompleted(string viewerLink)
        {
            m_dispatcher.Invoke(() =>
            {
                (m_inProcessingDialog as InProcessingNotificationDialog)?.Hide();
                new CompletedNotificationDialog { DisplayName = m_displayName, ViewUrl = viewerLink }.Show();
            });
        }

        public void NotifyError(string description, string head, List<HyperLinkData> links = null)
        {
            m_dispatcher.Invoke(() =>
            {
                (m_inProcessingDialog as InProcessingNotificationDialog)?.Hide();
                // An empty or null head falls back to the generic ProcessError heading.
                var dialog = new ErrorNotificationDialog { Head = string.IsNullOrEmpty(head) ? Properties.Resources.ProcessError : head, Description = description };
                dialog.setLinkDataList(links);
                dialog.Show();
            });
        }

        private void Cancel()
        {
            // The token is cancelled first, so pipeline work such as the extractor stops before
            // the frame is told about the upload.
            m_cancellationTokenSource.Cancel();
            (m_mainFrame as SharedViewsFrame)?.CancelUpload(m_uploadId);
        }

        internal static string StageText(ProcessingStage stage)
        {
            switch (stage)
            {
                case ProcessingStage.CopyToTempFolder:
                    return Properties.Resources.CopyToTempFolder;
                case ProcessingStage.ExtractData:
                    return Properties.Resources.ExtractData;
                // Upload and any value not listed above both show the upload text.
                default:
                    return Properties.Resources.Upload;
            }
        }
    }
}
