/*
 * Shows a notification that a shared view was created, with its display name and a link. Clicking
 * the link opens the URL in an external process. Copying puts the URL on the clipboard and swaps
 * the copy element for the copied-state element. Errors from either action go to the journal.
 */
namespace SharedViews
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Diagnostics;
    using UserInterfaceUtility.Framework.Processes;

    public partial class CompletedNotificationDialog : NotificationDialog
    {
        public CompletedNotificationDialog()
        {
            this.InitializeComponent();
            // hide the copied state at the beginning
            this.copyOverWrapper.Visibility = Visibility.Hidden;
        }
        
        public string DisplayName
        {
            get { return this.displayNameTextBlock.Text; }
            set { this.displayNameTextBlock.Text = value; }
        }

        public string ViewUrl
        {
            get { return this.viewLink.NavigateUri.ToString(); }
            // new Uri throws on a value that is not an absolute URI, so the setter requires a full
            // URL.
            set { this.viewLink.NavigateUri = new Uri(value); }
        }


        #region Event handlers

        // View Shared View
        private void OnViewlinkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var link = sender as Hyperlink;

                // The absolute form of the link's URI is started as a process, which hands it to
                // the system's default handler.
                ProcessUtils.ProcessStart(new ProcessStartInfo(link.NavigateUri.AbsoluteUri));
            }
            catch (Exception ex)
            {
                Utility.LogJournal("SharedViews OnViewlinkClick : " + ex.Message);
            }
        }

        // Copy to clipboard
        private void OnCopylinkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The getter is read inside the try, so an unset link ends up as a journal entry,
                // not an exception.
                if (!string.IsNullOrEmpty(ViewUrl))
                {
                    System.Windows.Forms.Clipboard.SetDataObject(this.ViewUrl);
                    // Nothing in this class makes copyWrapper visible again, so the copied state
                    // stays until the dialog is rebuilt.
                    this.copyWrapper.Visibility = Visibility.Hidden;
                    this.copyOverWrapper.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Utility.LogJournal("SharedViews OnCopylinkClick : " + ex.Message);
            }
        }
        #endregion
    }
}
