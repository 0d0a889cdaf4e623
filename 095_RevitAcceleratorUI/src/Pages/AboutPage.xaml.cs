/*
 * Code-behind for a page that shows the running program's version, opens a help link and the log
 * folder in the shell, and moves to a notices page the caller supplies. The log folder is found
 * from the page's DataContext, which must be an AcceleratorSettingsViewModel.
 */
namespace RevitAccelerator.UI.Pages
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using RevitAccelerator.UI.Helping;

    public partial class AboutPage : Page
    {
        private Page _thirdPartyNotices;

        public string PacVersion { get; private set; }

        public AboutPage(Page thirgPartyNotices)
        {
            // The version is set before InitializeComponent, so the XAML bindings already find a
            // value when they first read it.
            this.PacVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();

            _thirdPartyNotices = thirgPartyNotices;

            this.InitializeComponent();
        }

        private void OnPACHelpClick(object sender, MouseButtonEventArgs e)
        {
            Process.Start(PacHelp.ItemLinks["FB629EF7-F856-4DF7-996B-4D7637A2D470"].ToString());
        }

        private void OnAccessLogFilesClick(object sender, MouseButtonEventArgs e)
        {
            // Process.Start on a folder path opens that folder in the shell, here RootCachePath
            // followed by \Logs.
            Process.Start(
                $@"{(this.DataContext as ViewModels.AcceleratorSettingsViewModel).RootCachePath}\Logs");
        }

        private void OnThirdPartyNoticesClick(object sender, MouseButtonEventArgs e)
        {
            NavigationService.Navigate(_thirdPartyNotices);
        }
    }
}
