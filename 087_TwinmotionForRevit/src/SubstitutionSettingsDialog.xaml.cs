/*
 * A modal settings window parented to the Revit main window and bound to a
 * SubstitutionSettingsViewModel. The submit handler sets DialogResult to true, which closes the
 * window and reports acceptance to whoever showed it. Hyperlinks open in the default browser, and
 * context help launches Revit help by a fixed context id.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Navigation;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;

namespace TwinmotionForRevit
{
    /// <summary>
    /// Interaction logic for SubstitutionSettingsDialog.xaml
    /// </summary>
    public partial class SubstitutionSettingsDialog : ChildWindow
    {
        public SubstitutionSettingsDialog(UIApplication app, SubstitutionSettingsViewModel vm)
        {
            SetParent(app.MainWindowHandle);

            InitializeComponent();

            DataContext = vm;

            this.Title = TwinmotionResource.DialogTitle_SS;
        }

        private void OnSubmitSettings(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if (sender is Hyperlink link)
            {
                // open it in the default browser
                Process.Start(new ProcessStartInfo(link.NavigateUri.ToString()) { UseShellExecute = true });
                // Marking the event handled stops WPF from also trying to navigate the link
                // itself.
                e.Handled = true;
            }
        }

        protected override bool OnContextHelp()
        {
            ContextualHelp help = new ContextualHelp(ContextualHelpType.ContextId, "HID_TWINMOTION_SUB_SETTINGS");
            help.Launch();

            // Returning true reports that the help request was handled here.
            return true;
        }
    }
}
