/*
 * Code-behind for a child dialog that loads its XAML and hides its minimize and maximize buttons
 * once the window source is initialized.
 */
using Autodesk.Revit.Addin.MacroManagerUI.Utilities;
using Autodesk.UI.Windows;
using System;
using System.Windows;

namespace Autodesk.Revit.Addin.MacroManagerUI.Dialog
{
    /// <summary>
    /// Interaction logic for OperationFailedDialog.xaml
    /// </summary>
    public partial class OperationFailedDialog : ChildWindow
    {
        public OperationFailedDialog()
        {
            InitializeComponent();
            // Waits for SourceInitialized because the native window must exist before its buttons
            // can change.
            SourceInitialized += MacroManagerDialog_SourceInitialized;
        }

        ~OperationFailedDialog()
        {
            SourceInitialized -= MacroManagerDialog_SourceInitialized;
        }

        private void MacroManagerDialog_SourceInitialized(
            object? sender, EventArgs e)
        {
            WindowExtensions.HideMinimizeAndMaximizeButtons(this);
        }
    }
}
