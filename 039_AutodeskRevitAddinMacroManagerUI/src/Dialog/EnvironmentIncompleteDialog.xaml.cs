/*
 * Code-behind for a dialog whose DataContext is expected to be an EnvironmentIncompleteViewModel.
 * It calls HideMinimizeAndMaximizeButtons once the native window exists, and it runs the view
 * model's UpdateStatusCommand each time the window is activated, so the displayed status is
 * refreshed whenever the dialog regains focus.
 */
using Autodesk.Revit.Addin.MacroManagerUI.Utilities;
using Autodesk.Revit.Addin.MacroManagerUI.ViewModel;
using Autodesk.UI.Windows;
using System;
using System.Windows;

namespace Autodesk.Revit.Addin.MacroManagerUI.Dialog
{
    /// <summary>
    /// Interaction logic for EnvironmentIncompleteDialog.xaml
    /// </summary>
    public partial class EnvironmentIncompleteDialog : ChildWindow
    {
        public EnvironmentIncompleteDialog()
        {
            this.InitializeComponent();
            this.SourceInitialized += this.MacroManagerDialog_SourceInitialized;
            this.Activated += this.MacroManagerDialog_Activated;
        }

        ~EnvironmentIncompleteDialog()
        {
            this.SourceInitialized -= this.MacroManagerDialog_SourceInitialized;
            this.Activated -= this.MacroManagerDialog_Activated;
        }

        /// <summary>
        /// Activated fires when the window is first shown and again each time it gets focus back; a
        /// null DataContext or one of another type is ignored.
        /// </summary>
        private void MacroManagerDialog_Activated(object sender, EventArgs e)
        {
            var envIncompleteViewModel = this.DataContext as EnvironmentIncompleteViewModel;
            if (envIncompleteViewModel is not null)
            {
                // The command is executed with a null parameter and without a CanExecute check.
                envIncompleteViewModel.UpdateStatusCommand.Execute(null);
            }
        }

        private void MacroManagerDialog_SourceInitialized(object sender, System.EventArgs e)
        {
            this.HideMinimizeAndMaximizeButtons();
        }
    }
}
