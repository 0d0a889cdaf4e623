/*
 * Shows the not-a-subscriber message in a window owned by a native parent handle, filling its
 * texts from a NotASubscriberInfo. The help link works in one of two modes chosen by
 * IsContextualHelp: contextual help launched on click, or a plain hyperlink whose navigation is
 * handed to the shell.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Interop;
using System.Windows.Controls;
using Autodesk.Revit.UI;
using UserInterfaceUtility.Framework.Processes;

namespace UserInterfaceUtility.Framework.Auth
{
    public partial class NotASubscriberWindow : System.Windows.Window
    {
        public string HelpLink { get; set; }

        public NotASubscriberWindow(IntPtr parentHandler, NotASubscriberInfo noSubscriptionInfo)
        {
            Name = "NotASubscriberWindow";
            WindowInteropHelper helper = new WindowInteropHelper(this)
            {
                Owner = parentHandler
            };

            InitializeComponent();
            Title = noSubscriptionInfo.Title;
            TextContent.Text = noSubscriptionInfo.SubscriptionContent;
            TextMessage.Text = noSubscriptionInfo.SubscriptionMessage;
            HelpHyperLinkText.Text = noSubscriptionInfo.HelpText;
			
            if (noSubscriptionInfo.IsContextualHelp)
            {
                HelpLink = noSubscriptionInfo.HelpLink;
                HelpHyperLink.Click += OnHelpHyperLink;
            }
            else
            {
                // In this mode HelpLink must be a valid absolute URI, since the Uri constructor
                // throws for null or malformed text.
                HelpHyperLink.NavigateUri = new Uri(noSubscriptionInfo.HelpLink);
                HelpHyperLink.RequestNavigate += HelpHyperLink_RequestNavigate;
            }
        }

        private void HelpHyperLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link with shell execution, so the system's default handler for that URI
            // runs.
            ProcessUtils.ProcessStart(e.Uri.ToString());
        }

        private void OnHelpHyperLink(object sender, RoutedEventArgs e)
        {
            // An empty link does nothing rather than launching help.
            if (string.IsNullOrEmpty(HelpLink))
            {
                return;
            }

            ContextualHelp ctxHelp = new ContextualHelp(ContextualHelpType.Url, HelpLink);
            ctxHelp.Launch();
        }
    }
}
