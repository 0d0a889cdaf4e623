/*
 * Copies the cache location path text to the clipboard and briefly confirms it: when the copy
 * succeeds a popup opens, and a one-second dispatcher timer closes it on its first tick. The
 * single timer is built in the constructor and reused for every copy.
 */
namespace RevitAccelerator.UI.Pages
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for CacheLocationPage.xaml
    /// </summary>
    public partial class CacheLocationPage : Page
    {
        private readonly DispatcherTimer _cacheLocationPathCopiedPopupTimer;

        public CacheLocationPage()
        {
            this.InitializeComponent();

            _cacheLocationPathCopiedPopupTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1),
            };
            // The handler is attached once here, so repeated copies reuse it rather than adding
            // more handlers.
            _cacheLocationPathCopiedPopupTimer.Tick += this.CloseCacheLocationPopupTimerTick;
        }

        private void OnCacheRootPathInputClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The popup opens only after the clipboard write succeeds, and the timer then closes it.
        /// </summary>
        private void CopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Clipboard.SetText(FileNameTextBox.Text);
            }
            catch (ExternalException)
            {
                // If the clipboard cannot be written, the method returns before the popup opens or
                // the timer starts.
                return;
            }

            CopyConfirmPopup.IsOpen = true;
            _cacheLocationPathCopiedPopupTimer.Start();
        }

        private void CloseCacheLocationPopupTimerTick(object sender, EventArgs e)
        {
            // Stopping the timer makes each Start produce only one tick, so the timer stays idle
            // until the next copy.
            _cacheLocationPathCopiedPopupTimer.Stop();
            CopyConfirmPopup.IsOpen = false;
        }
    }
}
