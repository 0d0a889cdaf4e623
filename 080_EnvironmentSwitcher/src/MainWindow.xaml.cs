/*
 * Code-behind for the main window. When the window closes, it de-initializes the identity SDK and
 * flushes the shared log. The help hyperlink opens the help page URL from resources.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using EnvironmentSwitcher.Helpers;
using EnvironmentSwitcherCLR;

namespace EnvironmentSwitcher
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        private readonly OutputFileAppender _outputFileAppender;

        public MainWindow()
        {
            InitializeComponent();

            // Wires up the event handler for the Closed window event.
            Closed += MainWindow_Closed;

            _outputFileAppender = OutputFileAppender.Instance;
        }

        /// <summary>
        /// The finally block flushes even when de-initialization throws, so closing the window is
        /// where the rest of the run's buffered log is written to disk.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            try
            {
                var idSdkDeInitResult = IdSdkCSharp.IdSdkDeInit();
                _outputFileAppender.Append($"{nameof(IdSdkCSharp.IdSdkDeInit)} - result='{idSdkDeInitResult}'");
            }
            catch (Exception exception)
            {
                _outputFileAppender.Append($"{nameof(IdSdkCSharp.IdSdkInit)} - {exception.Message} - {exception.StackTrace}");
            }
            finally
            {
                _outputFileAppender.Flush();
            }
        }

        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            var helpPageUrl = Properties.Resources.HelpPageUrl;
            // UseShellExecute set to true lets the shell open the URL with the default handler.
            // The URL comes from resources rather than from the hyperlink's own target.
            var processStartInfo = new ProcessStartInfo(helpPageUrl) { UseShellExecute = true };
            Process.Start(processStartInfo);
            // Marking the event handled stops WPF from also trying to navigate.
            e.Handled = true;
        }
    }
}
