/*
 * Code-behind for the dialog that lists downstream nodes. It binds a
 * PowerDistributableNodeViewModel to the grid and parents the window to Revit's main window. It
 * maps OK and Enter to DialogResult true, and Cancel and Escape to false. The caller uses that
 * result to commit or roll back.
 */
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Resources;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using System.Windows.Interop;
using Window = System.Windows.Window;

namespace Autodesk.Revit.Addin.ElectricalAnalyticalPowerDistributableNodeUI
{
    /// <summary>
    /// Interaction logic for Window
    /// </summary>
    public partial class DownstreamNodesDlg : Autodesk.UI.Windows.ChildWindow
    {
        internal DownstreamNodesDlg(Document document, ElementId nodeId)
        {

            InitializeComponent();

            this.PowerDistributableNodeGrid.DataContext = new PowerDistributableNodeViewModel(document, nodeId);
            WindowInteropHelper helper = new WindowInteropHelper(this);
            UIApplication uiapp = new UIApplication(document.Application);
            // Making Revit's main window the owner keeps this modal dialog in front of it.
            helper.Owner = uiapp.MainWindowHandle;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Key handlers reuse the button handlers, so both paths set DialogResult the same
                // way.
                BtnOK_Click(sender, e);
            }
            else if (e.Key == Key.Escape)
            {
                BtnCancel_Click(sender, e);
            }
        }

        private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks whose original source is a Border are marked handled and go no
            // further; others pass through unchanged.
            if (e.OriginalSource is Border)
            {
                e.Handled = true;
            }
        }
    }
}
