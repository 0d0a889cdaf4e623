/*
 * Code-behind for MacroPathSettingDialog (the class name differs from the file name): it loads the
 * XAML and calls HideMinimizeAndMaximizeButtons once the native window exists.
 */
using Autodesk.Revit.Addin.MacroManagerUI.Utilities;
using Autodesk.UI.Windows;
using System.Windows;

namespace Autodesk.Revit.Addin.MacroManagerUI.Dialog
{
    /// <summary>
    /// Interaction logic for MacroConfigPathDialog.xaml
    /// </summary>
    public partial class MacroPathSettingDialog : ChildWindow
    {
        public MacroPathSettingDialog()
        {
            this.InitializeComponent();
            this.SourceInitialized += this.MacroPathSettingDialogDialog_SourceInitialized;
        }
        ~MacroPathSettingDialog()
        {
            this.SourceInitialized -= this.MacroPathSettingDialogDialog_SourceInitialized;
        }
        /// <summary>
        /// Subscribed in the constructor; SourceInitialized is raised after the window handle is
        /// created and before the window is shown.
        /// </summary>
        private void MacroPathSettingDialogDialog_SourceInitialized(object sender, System.EventArgs e)
        {
            this.HideMinimizeAndMaximizeButtons();
        }
    }
}
