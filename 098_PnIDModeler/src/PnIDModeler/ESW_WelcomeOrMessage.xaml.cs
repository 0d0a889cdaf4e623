/*
 * Code-behind for the welcome/message page: the help link opens a host help topic, another
 * hyperlink opens its own URI in an external process, and resizing raises the Next button.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using UIFrameworkServices;
using UserInterfaceUtility.Framework.Processes;

namespace PnIDModeler
{
    public partial class ESW_WelcomeOrMessage
    {
        public ESW_WelcomeOrMessage()
        {
            InitializeComponent();
        }


        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var hostApp = ClientApp.HostApp;
            hostApp.LaunchRevitHelp("HID_MEP_PNID_MODELER");
        }

        private void Hyperlink_Click_2(object sender, RoutedEventArgs e)
        {
            try
            {
                var hyperlink = sender as Hyperlink;
                // Any failure to start the process, including a sender that is not a Hyperlink, is
                // swallowed.
                ProcessUtils.ProcessStart(new ProcessStartInfo(hyperlink.NavigateUri.AbsoluteUri));
            }
            catch (Exception)
            {

            }
        }

        private void DockPanel_Main_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is StackPanel panel)
            {
                // The bottom margin grows with the height above 400. A height of 550 gives a
                // bottom margin of 150; 400 or less gives 10.
                if (panel.ActualHeight > 400.0)
                    Button_Next.Margin = new Thickness(10.0, 10.0, 10.0, panel.ActualHeight - 400.0);
                else
                    Button_Next.Margin = new Thickness(10.0, 10.0, 10.0, 10.0);
            }
        }
    }
}
