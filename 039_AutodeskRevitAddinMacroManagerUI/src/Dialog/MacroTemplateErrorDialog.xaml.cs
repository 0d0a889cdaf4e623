/*
 * Code-behind for a child dialog that loads its XAML and removes the minimize and maximize buttons
 * once the window source is initialized.
 */
using Autodesk.Revit.Addin.MacroManagerUI.Analytic;
using Autodesk.Revit.Addin.MacroManagerUI.Utilities;
using Autodesk.Revit.DB.Macros;
using Autodesk.UI.Windows;
using System;
using System.Windows;

namespace Autodesk.Revit.Addin.MacroManagerUI.Dialog
{
    /// <summary>
    /// Interaction logic for MacroTemplateErrorDialog.xaml
    /// </summary>
    public partial class MacroTemplateErrorDialog : ChildWindow
    {
        public MacroTemplateErrorDialog()
        {
            InitializeComponent();
            // The buttons can only be changed after the native window exists, so the work waits
            // for SourceInitialized.
            SourceInitialized += MacroManagerDialog_SourceInitialized;
        }

        ~MacroTemplateErrorDialog()
        {
            // The finalizer detaches the same handler.
            SourceInitialized -= MacroManagerDialog_SourceInitialized;
        }

        private void MacroManagerDialog_SourceInitialized(
            object? sender, EventArgs e)
        {
            WindowExtensions.HideMinimizeAndMaximizeButtons(this);
        }
    }
}
