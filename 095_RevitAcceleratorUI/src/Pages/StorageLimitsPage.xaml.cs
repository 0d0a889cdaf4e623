/*
 * Code-behind for a page where the user sets or resets the disk cache limit in gigabytes and
 * passes the value to an AcceleratorSettingsViewModel taken from DataContext. Typed text is
 * filtered to digits, then parsed as an int when Update is clicked or Enter is pressed. A failed
 * parse or an exception is logged and reported to the view model as a result code. The controls
 * are disabled while a submission runs, and leaving the box asks the view model to reset the shown
 * limit.
 */
namespace RevitAccelerator.UI.Pages
{
    using System;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Autodesk.Bcg.Diagnostics;
    using RevitAccelerator.UiInterop.Events.Core;

    using static Autodesk.Bcg.ApplicationServices;

    public partial class StorageLimitsPage : Page
    {
        public StorageLimitsPage()
        {
            this.InitializeComponent();
        }

        private void EnableUpdateButtons()
        {
            DiskCacheLimitGBInput.IsEnabled = true;
            UpdateButton.Content = Properties.Resources.Pages_StorageLimits_Button_Label_Update;
            UpdateButton.IsEnabled = true;
            ResetLimitToDefault.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Used together with EnableUpdateButtons around each synchronous submit, so the Updating
        /// label only shows while the view model call runs.
        /// </summary>
        private void DisableUpdateButtons()
        {
            DiskCacheLimitGBInput.IsEnabled = false;
            UpdateButton.Content = Properties.Resources.Pages_StorageLimits_Button_Label_Updating;
            UpdateButton.IsEnabled = false;
            ResetLimitToDefault.Visibility = Visibility.Hidden;
        }

        private void OnUpdateDiskCacheLimitButtonClick(object sender, RoutedEventArgs e)
        {
            var viewModal = DataContext as ViewModels.AcceleratorSettingsViewModel;

            try
            {
                // Digit filtering still lets through an empty box or a number too large for int,
                // such as 99999999999. Both fail TryParse and are reported as InvalidFormat.
                if (!int.TryParse(DiskCacheLimitGBInput.Text, out var diskCacheLimitInGb))
                {
                    Context.GetLogger().Warn(
                        $"Disk Cache Limit Update Failed due to invalid format. Value entered by user: {DiskCacheLimitGBInput.Text}.");
                    viewModal?.HandleCacheLimitChanged(SetDiskCacheLimitUpdateResult.InvalidFormat);

                    return;
                }

                DisableUpdateButtons();
                viewModal.SubmitNewCacheLimit(diskCacheLimitInGb);
                // Reached only when the submit returns normally; if it throws, the catch block
                // turns the controls back on.
                EnableUpdateButtons();
            }
            catch (Exception ex)
            {
                EnableUpdateButtons();
                Context.GetLogger().Error(
                    $"Disk Cache Limit Update Failed due to unhandled exception. Value entered by user: {DiskCacheLimitGBInput.Text}.",
                    ex);
                viewModal?.HandleCacheLimitChanged(SetDiskCacheLimitUpdateResult.Failure);
            }
        }

        private void DiskCacheLimitGBInput_EnterKeyDown(object sender, KeyEventArgs e)
        {
            // Only Return starts an update; other keys go on to the text box unchanged.
            if (e.Key != Key.Return)
            {
                return;
            }

            e.Handled = true;
            // The click handler never reads its arguments, so passing null is enough.
            OnUpdateDiskCacheLimitButtonClick(null, null);
        }

        private void DiskCacheLimitGBInput_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any run of non-digit characters counts as a match, and setting Handled drops the
            // whole input: typing "5" is accepted, while a composition "5a" is refused entirely.
            var regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Runs whenever focus leaves the box, including after an edit that was never submitted.
        /// </summary>
        private void DiskCacheLimitGBInput_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            (DataContext as ViewModels.AcceleratorSettingsViewModel).ResetDiskCacheLimitToActual();
        }

        private void ResetLimitToDefault_Click(object sender, RoutedEventArgs e)
        {
            var viewModal = DataContext as ViewModels.AcceleratorSettingsViewModel;
            try
            {
                DisableUpdateButtons();
                // Follows the same disable, submit and re-enable order as the update path, but
                // with no parsing.
                viewModal.SubmitDefaultCacheLimit();
                EnableUpdateButtons();
            }
            catch (Exception ex)
            {
                EnableUpdateButtons();
                Context.GetLogger().Error(
                    $"Disk Cache Limit Rest Failed due to unhandled exception. Value entered by user: {DiskCacheLimitGBInput.Text}.",
                    ex);
                viewModal?.HandleCacheLimitChanged(SetDiskCacheLimitUpdateResult.Failure);
            }
        }
    }
}
