/*
 * Code-behind for a WPF dialog that, once the window has loaded, asks the view model in its
 * DataContext to start opening a project. Pressing Escape closes the window.
 */
using Autodesk.Plant.ProjectManager.Client.ProjectManagerUI.Helpers;
using Autodesk.Plant.ProjectManager.Client.ProjectManagerUI.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Interaction logic for P360OpenProjectDialog.xaml
    /// </summary>
    public partial class P360OpenProjectDialog
    {
        public P360OpenProjectDialog()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The "as" cast gives null when DataContext is unset or of another type, so the check
            // skips starting the process instead of throwing.
            P360OpenProjectDialogViewModel vm = this.DataContext as P360OpenProjectDialogViewModel;
            if (vm != null)
            {
                vm.StartOpenProjectProcess();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            P360OpenProjectDialogViewModel vm = this.DataContext as P360OpenProjectDialogViewModel;

        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            // This runs on key release, so the dialog closes when Escape is let go rather than
            // when it is pressed.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
    }
}
