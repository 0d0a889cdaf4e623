using Autodesk.Revit.Addin.MacroManagerUI.Analytic;
using Autodesk.Revit.Addin.MacroManagerUI.Utilities;
using Autodesk.Revit.Addin.MacroManagerUI.ViewModel;
using Autodesk.Revit.Addin.MacroManagerUI.ViewModel.Enums;
using Autodesk.Revit.DB.Macros;
using Autodesk.UI.Windows;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.Revit.Addin.MacroManagerUI.Dialog
{
    /// <summary>
    /// Interaction logic for MacroManagerDialog.xaml
    /// </summary>
    public partial class MacroManagerDialog : ChildWindow
    {
        public MacroManagerDialog()
        {
            InitializeComponent();
            SourceInitialized += MacroManagerDialog_SourceInitialized;
            // Sorts the tree's top-level items by their Text property, so modules always list
            // alphabetically whatever order they are added in.
            macroTreeView.Items.SortDescriptions.Add(new SortDescription("Text", ListSortDirection.Ascending));
        }

        ~MacroManagerDialog()
        {
            SourceInitialized -= MacroManagerDialog_SourceInitialized;
        }

        private void MacroManagerDialog_SourceInitialized(
            object? sender, EventArgs e)
        {
            // Runs on SourceInitialized because changing the window buttons needs the native
            // window handle, which does not exist yet in the constructor.
            WindowExtensions.HideMinimizeAndMaximizeButtons(this);
        }

        /// <summary>
        /// handle double click on the macro item to run the macro.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Double Click on the Macro item.
            if (e.LeftButton == MouseButtonState.Pressed && e.ClickCount == 2)
            {
                // If the DataContext is not this view model, a double-click does nothing.
                MacroManagerViewModel? viewModel = DataContext as MacroManagerViewModel;
                // The handler is wired to PreviewMouseLeftButtonDown, and ClickCount 2 marks the
                // second press of a double-click. The dialog is passed as the command parameter.
                viewModel?.RunMacroCommand.Execute(this);
            }
        }

        /// <summary>
        /// Suppress the auto scroll when new item selected, otherwise, the selected item is scroll down.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the request handled stops the TreeView's own scroll on selection.
            // BindableSelectedItemBehavior scrolls instead, and only when the item is out of view.
            e.Handled = true;
        }
    }
}
