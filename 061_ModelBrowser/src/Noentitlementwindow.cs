/*
 * Displays a WPF window, owned by a host window handle, that shows a title, two text blocks and up
 * to two help links. Each link appears only when both its text and its target are non-empty. Every
 * constructor ends in the eight-argument one. When an Action is given for the first link, the
 * default address is supplied so the link is shown, and clicking it runs the Action instead of
 * opening the address.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Navigation;

using UserInterfaceUtility.Framework.Processes;

namespace ModelBrowser
{
    /// <summary>
    /// Interaction logic for NoEntitlementWindow.xaml
    /// </summary>
    public partial class NoEntitlementWindow : Window
    {
        /// <summary>
        /// Fills the first link's target when an Action is given instead of an address, so the link
        /// passes the non-empty check and is displayed.
        /// </summary>
        private static string _sDefaultLink = "https://www.product.example";

        public NoEntitlementWindow(IntPtr parentHandler, string title, string content, string message,
            string helplink1String, string helplink1Url) : this(parentHandler, title, content, message,
                                                        helplink1String, helplink1Url, null, null)
        {
        }

        public NoEntitlementWindow(IntPtr parentHandler, string title, string content, string message,
            string helplink1String, Action helplink1Action, string helplink2String,
            string helplink2Url) : this(parentHandler, title, content, message,
                                    helplink1String, _sDefaultLink, helplink2String, helplink2Url)
        {
            // The Action is assigned after the chained constructor has wired the link; the click
            // handler reads the property only when the link is clicked, so it still sees it.
            HelpHyperLink1Action = helplink1Action;
        }

        public NoEntitlementWindow(IntPtr parentHandler, string title, string content, string message,
            string helplink1String, Action helplink1Action) : this(parentHandler, title, content, message,
                                    helplink1String, helplink1Action, null, null)
        {
        }

        /// <summary>
        /// The owner is set from the handle before InitializeComponent. An invalid or relative
        /// address string makes new Uri throw UriFormatException.
        /// </summary>
        public NoEntitlementWindow(IntPtr parentHandler, string title, string content, string message,
            string helplink1String, string helplink1Url, string helplink2String, string helplink2Url)
        {
            // For debugging purpose
            Name = "NoEntitlementWindow";

            WindowInteropHelper helper = new WindowInteropHelper(this);
            helper.Owner = parentHandler;

            InitializeComponent();

            this.Title = title;
            this.TextContent.Text = content;
            this.TextMessage.Text = message;

            if ((!String.IsNullOrEmpty(helplink1String))
                && (!String.IsNullOrEmpty(helplink1Url)))
            {
                HelpHyperLink1TextBlock.Visibility = Visibility.Visible;
                HelpHyperLink.NavigateUri = new Uri(helplink1Url);
                HelpHyperLink.RequestNavigate += HelpHyperLink1_RequestNavigate;
                HelpHyperLinkText.Text = helplink1String;
            }

            if ((!String.IsNullOrEmpty(helplink2String))
                && (!String.IsNullOrEmpty(helplink2Url)))
            {
                HelpHyperLink2TextBlock.Visibility = Visibility.Visible;
                HelpHyperLink2.NavigateUri = new Uri(helplink2Url);
                HelpHyperLink2.RequestNavigate += HelpHyperLink2_RequestNavigate;
                HelpHyperLinkText2.Text = helplink2String;
            }

      
        }

        public Action HelpHyperLink1Action { get; set; }

        /// <summary>
        /// No constructor sets this; a caller can assign it so the second link runs code instead of
        /// opening its address.
        /// </summary>
        public Action HelpHyperLink2Action { get; set; }

        /// <summary>
        /// A set Action replaces opening the address; without one, the link's Uri string goes to
        /// ProcessUtils.ProcessStart.
        /// </summary>
        private void HelpHyperLink1_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if(HelpHyperLink1Action != null)
            {
                HelpHyperLink1Action(); 
            }
            else
            {
                ProcessUtils.ProcessStart(e.Uri.ToString(), null, true, true);
            }
        }

        /// <summary>
        /// Same rule as the first link, using HelpHyperLink2Action.
        /// </summary>
        private void HelpHyperLink2_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if (HelpHyperLink2Action != null)
            {
                HelpHyperLink2Action();
            }
            else
            {
                ProcessUtils.ProcessStart(e.Uri.ToString(), null, true, true);
            }
        }


    }
}
