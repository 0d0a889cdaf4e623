/*
 * Code-behind for the open-project error panel. Its main button acts on the error kind held by the
 * bound P360OpenProject_ErrorMessageViewModel: it opens a web page, closes the project selection,
 * or opens host help. The warning button always opens help.
 */
using Autodesk.UI.Windows;
using PnIDModeler;
using System.Windows;
using UserInterfaceUtility.Framework.Processes;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Logica di interazione per P360OpenProject_ErrorMessage.xaml
    /// </summary>
    public partial class P360OpenProject_ErrorMessage : System.Windows.Controls.UserControl
    {
        public P360OpenProject_ErrorMessage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The three branches match the ButtonText labels of the view model, so a new ErrorType
        /// needs both a branch here and a label there. Without that view model as DataContext the
        /// click does nothing, and any exception raised by the actions is caught and ignored.
        /// </summary>
        private void Button_LearnMore_Click(object sender, RoutedEventArgs e)
        {
            P360OpenProject_ErrorMessageViewModel vm = this.DataContext as P360OpenProject_ErrorMessageViewModel;
            if (vm != null)
            {
                try
                {
                    if (vm.ErrType == P360OpenProject_ErrorMessageViewModel.ErrorType.NoPermission)
                    {
                        ProcessUtils.ProcessStart("https://www.autodesk.com/bim-360/", null, true, true);
                    }
                    else if (vm.ErrType == P360OpenProject_ErrorMessageViewModel.ErrorType.NoC4REntitlement || vm.ErrType == P360OpenProject_ErrorMessageViewModel.ErrorType.NoC4PEntitlement)
                    {
                        ClientApp.ProjectSelectionViewModel.CloseAction();
                    }
                    else
                    {
                        ClientApp.HostApp.LaunchRevitHelp("HID_MEP_PNID_MODELER");
                    }
                }
                catch { }
            } 
        }

        private void C4RWarning_Click(object sender, RoutedEventArgs e)
        {
            ClientApp.HostApp.LaunchRevitHelp("HID_MEP_PNID_MODELER");
        }
    }
}
