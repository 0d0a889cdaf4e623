/*
 * Code-behind for the project list panel. Double-clicking a project acts like pressing Next, the
 * close button closes the project selection, and the link opens a fixed help topic.
 */
using Autodesk.ProcessPower.P360.Data;
using PnIDModeler;
using static PnIDModeler.ClientApp;
using System;
using System.Dynamic;
using System.Runtime.ConstrainedExecution;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Logica di interazione per P360OpenProject_ProjectsList.xaml
    /// </summary>
    public partial class P360OpenProject_ProjectsList : System.Windows.Controls.UserControl
    {
        public P360OpenProject_ProjectsList()
        {
            InitializeComponent();
        }
        /// <summary>
        /// DataContext is cast directly, so it must be a P360OpenProject_ProjectsListViewModel. The
        /// command runs first, and then the routed Click raised on Button_Next runs that button's
        /// Click handlers. Raising the event this way does not invoke the button's own Command.
        /// </summary>
        private void ListBox_PA360Projects_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            P360OpenProject_ProjectsListViewModel vm = (P360OpenProject_ProjectsListViewModel)DataContext;
            vm.NextScreenCommand.Execute(null);
            Button_Next.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, sender));
        }

        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            if (ProjectSelectionViewModel != null) ProjectSelectionViewModel.CloseAction();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            HostApp.LaunchHelp("PLNT3D", new Guid("E83B95A6-B4AD-4A05-A115-AF4A73A39045"));
        }
    }
}
