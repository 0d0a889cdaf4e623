/*
 * Code-behind for the piping systems grid. Several events funnel into one scroll helper, which
 * reads a row index from the Tag of a hidden button named DummyButtonForRouting. Those events are
 * binding source and target updates on that button and add-row clicks. Key presses move selection
 * to the first row whose service name starts with the key's name. Tab on a cell text block is
 * passed to the settings dialog's shared helper.
 */
using RevitModelingHost.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace RevitModelingHost.Views
{
    /// <summary>
    /// Interaction logic for PipingSystemsUserControl.xaml
    /// </summary>
    public partial class PipingSystemsUserControl : UserControl
    {
        public PipingSystemsUserControl()
        {
            InitializeComponent();
        }
        
        private void ScrollLastRowIntoView()
        {
            // A Tag that is not a boxed int, or an index past the last row, throws here; the
            // exception is swallowed, so the scroll is just skipped.
            try
            {
                int lastIndex = (int)DummyButtonForRouting.Tag;
                if(MainDataGrid.Items.Count > 0)
                    MainDataGrid.ScrollIntoView(MainDataGrid.Items[lastIndex]);
            }
            catch
            {

            }
        }

        private void DummyButtonForRouting_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            ScrollLastRowIntoView();
        }

        private void DummyButtonForRouting_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            ScrollLastRowIntoView();
        }

        private void AddRowButton_Click(object sender, RoutedEventArgs e)
        {
            ScrollLastRowIntoView();
        }

        private void TextBlock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            RevitPnIDModelerSettingsDialog.TextBlockPreviewKeyUp(sender, e);
        }

        private void MainDataGrid_KeyDown(object sender, KeyEventArgs oKeyEvent)
        {
            // The enum name is used as the prefix, so Key.A gives "A", while digit key 5 gives
            // "D5" rather than "5".
            string sKey = oKeyEvent.Key.ToString();
            // Keystrokes inside an open combo box list are left to the combo box.
            if (oKeyEvent.OriginalSource is ComboBoxItem)
                return;
            foreach (var aItem in MainDataGrid.Items)
            {
                // Items that are not SystemMapping, or that have a null name, are passed over.
                object sValue = (aItem as SystemMapping)?.PnIDServiceFullName;
                if (sValue != null)
                {
                    string Str = sValue.ToString().ToUpper();
                    if (Str.StartsWith(sKey))
                    {
                        // Scrolling to the last row and forcing layout before scrolling back makes
                        // the match land near the top of the view rather than at the bottom edge.
                        MainDataGrid.ScrollIntoView(MainDataGrid.Items[MainDataGrid.Items.Count - 1]);
                        MainDataGrid.UpdateLayout();
                        MainDataGrid.SelectedItem = aItem;
                        MainDataGrid.ScrollIntoView(aItem);
                        // The container is null if no row has been generated for the item, and
                        // then focus is not moved.
                        if (MainDataGrid.ItemContainerGenerator.ContainerFromItem(aItem) is DataGridRow row)
                            row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        // Only the first matching row is selected.
                        break;
                    }
                }
            }
        }
    }
}
