using AddInManagerDB.ViewModel;
using System.Windows;
using System.Windows.Interop;

namespace AddInManagerDB.UI {
    /// <summary>
    /// The Add-Ins Manager window: the Add-Ins the host loaded, which of them load at the next start, and the loading options.
    /// </summary>
    public partial class AddInManagerWindow : Window {
        /// <summary>
        /// Where the window and its controls report the errors they catch; the application that opens the window sets it.
        /// </summary>
        public static Action<Exception> HandleException;

        /// <summary>
        /// Opens a help link: the link id and the help's language code; true when it was handled.
        /// </summary>
        public event Func<string , string , bool> OnLaunchLink;

        /// <summary>
        /// The help topic of the Add-Ins Manager.
        /// </summary>
        private const string HelpLinkId = "HID_ADD_IN_MANAGER";

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="advanceMode">Whether the loading options are shown.</param>
        public AddInManagerWindow ( bool advanceMode ) {
            InitializeComponent ();
            DataContext = new AddInManagerViewModel ( advanceMode );
            LoadingOptions.Visibility = advanceMode ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Makes the host's window the owner of this one.
        /// </summary>
        public void SetParent ( IntPtr parent ) {
            new WindowInteropHelper ( this ).Owner = parent;
        }

        private void OnApply ( object sender , RoutedEventArgs e ) {
            try {
                ( (AddInManagerViewModel)DataContext ).Save ();
                ChangesMade.Visibility = Visibility.Visible;
            }
            catch ( Exception exception ) {
                HandleException?.Invoke ( exception );
            }
        }

        private void OnExpandAll ( object sender , RoutedEventArgs e ) => ( (AddInManagerViewModel)DataContext ).ExpandAllItemsState = true;

        private void OnCollapseAll ( object sender , RoutedEventArgs e ) => ( (AddInManagerViewModel)DataContext ).ExpandAllItemsState = false;

        private void OnHelpLink ( object sender , RoutedEventArgs e ) => OnLaunchLink?.Invoke ( HelpLinkId , Properties.Resources.URLLanguageCode );
    }
}
