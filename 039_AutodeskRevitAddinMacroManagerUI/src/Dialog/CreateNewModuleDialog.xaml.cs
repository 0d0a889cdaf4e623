/*
 * Code-behind for the dialog that takes a new module name: it loads the XAML and, once the native
 * window is created, calls HideMinimizeAndMaximizeButtons and puts keyboard focus in
 * moduleNameTextBox.
 */
using Autodesk.Revit.Addin.MacroManagerUI.Properties;
using Autodesk.Revit.Addin.MacroManagerUI.Utilities;
using Autodesk.UI.Windows;
using System;
using System.Windows;

namespace Autodesk.Revit.Addin.MacroManagerUI.Dialog
{
    /// <summary>
    /// Interaction logic for CreateNewModuleDialog.xaml
    /// </summary>
    public partial class CreateNewModuleDialog : ChildWindow
    {
        public CreateNewModuleDialog()
        {
            this.InitializeComponent();

            this.SourceInitialized += this.MacroManagerDialog_SourceInitialized;
        }
        ~CreateNewModuleDialog()
        {
            this.SourceInitialized -= this.MacroManagerDialog_SourceInitialized;
        }
       
        /// <summary>
        /// Focus is set here, after the window source exists, so the user can type the module name
        /// immediately without clicking into the box first.
        /// </summary>
        void MacroManagerDialog_SourceInitialized(object sender, System.EventArgs e)
        {
            this.HideMinimizeAndMaximizeButtons();
            this.moduleNameTextBox.Focus();
        }
    }
}
