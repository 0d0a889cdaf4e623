using AddInManagerDB.ViewModel;
using System.Windows;
using System.Windows.Interop;

namespace AddInManagerDB.UI {
    /// <summary>
    /// A message box with a title and a message, owned by a given window.
    /// </summary>
    public partial class NotificationMessageBox : Window {
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="viewModel">The title and message.</param>
        /// <param name="owner">The owner window's handle; zero for none.</param>
        /// <param name="useNotificationBar">Whether the message shows as a bar without the window's frame.</param>
        public NotificationMessageBox ( NotificationMessageViewModel viewModel , IntPtr owner , bool useNotificationBar ) {
            InitializeComponent ();
            DataContext = viewModel;
            new WindowInteropHelper ( this ).Owner = owner;
            if ( useNotificationBar ) {
                WindowStyle = WindowStyle.None;
                WindowStartupLocation = WindowStartupLocation.Manual;
                Top = 0;
            }
        }
    }
}
