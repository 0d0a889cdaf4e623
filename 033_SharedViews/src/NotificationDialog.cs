/*
 * Base window for the notification dialogs. On load it places itself near the bottom-right corner
 * of the work area, and a left-button press anywhere drags it. Its Close(sender, e) handler hides
 * the window, so an instance can be shown again.
 */
namespace SharedViews
{
    using System.Windows;
    using System.Windows.Input;

    public class NotificationDialog : Window
    {
        public NotificationDialog()
        {
            this.Loaded += NotificationDialog_Loaded;
            this.MouseLeftButtonDown += NotificationDialog_MouseLeftButtonDown;
        }
        private void NotificationDialog_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException when the left button is no longer
                // down. The empty catch discards that and any other error.
                this.OnMouseLeftButtonDown(e);
                this.DragMove();
            }
            catch
            {
            }
        }

        private void NotificationDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Inset 22 units from the right and bottom edges. For example, a work area 1920 wide
            // with Width 400 gives Left = 1920 - 400 - 22 = 1498.
            var left = SystemParameters.WorkArea.Size.Width - this.Width - 22;
            var top = SystemParameters.WorkArea.Size.Height - this.Height - 22;
            // Manual placement makes WPF use the Left and Top set here.
            this.WindowStartupLocation = WindowStartupLocation.Manual;
            this.Left = left;
            this.Top = top;
        }

        /// <summary>
        /// Hide the dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Close(object sender, RoutedEventArgs e)
        {
            // Hides the window without closing it, so the same instance can be shown again.
            this.Hide();
        }
    }
}
