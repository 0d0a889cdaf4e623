/*
 * Code-behind for a child dialog that loads its XAML and calls HideMinimizeAndMaximizeButtons on
 * itself once its native window exists; it has no other logic.
 */
using Autodesk.Revit.Addin.MacroManagerUI.Utilities;
using Autodesk.UI.Windows;
using System.Windows;

namespace Autodesk.Revit.Addin.MacroManagerUI.Dialog
{
    /// <summary>
    /// Interaction logic for CreateModuleFailedDialog.xaml
    /// </summary>
    public partial class CreateModuleFailedDialog : ChildWindow
    {
        public CreateModuleFailedDialog()
        {
            this.InitializeComponent();
            this.SourceInitialized += this.MacroManagerDialog_SourceInitialized;
        }

        ~CreateModuleFailedDialog()
        {
            this.SourceInitialized -= this.MacroManagerDialog_SourceInitialized;
        }
        /// <summary>
        /// Runs on SourceInitialized rather than in the constructor because the window's Win32
        /// handle is only created at that point.
        /// </summary>
        private void MacroManagerDialog_SourceInitialized(object sender, System.EventArgs e)
        {
            this.HideMinimizeAndMaximizeButtons();
        }
    }
}
