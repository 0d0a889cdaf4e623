/*
 * Code-behind for the property mapping grid. Clicks on the add and refresh buttons and binding
 * updates on the hidden DummyButtonForRouting all call one helper. That helper scrolls to the row
 * whose index is held in the button's Tag. Tab on a cell text block is handled by the settings
 * dialog's shared helper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace RevitModelingHost.Views
{
    /// <summary>
    /// Interaction logic for PropertyMappingUserControl.xaml
    /// </summary>
    public partial class PropertyMappingUserControl : UserControl
    {
        public PropertyMappingUserControl()
        {
            InitializeComponent();
        }

        private void AddRowButton_Click(object sender, RoutedEventArgs e)
        {
            ScrollLastRowIntoView();
        }

        private void RefreshRowsButton_Click(object sender, RoutedEventArgs e)
        {
            ScrollLastRowIntoView();
        }

        private void ScrollLastRowIntoView()
        {
            try
            {
                // A Tag that is not a boxed int, or an out-of-range index, throws, and the catch
                // below means no scroll happens.
                int lastIndex = (int)DummyButtonForRouting.Tag;
                // The count check skips scrolling when the grid has no rows.
                if (MainDataGrid.Items.Count > 0)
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

        private void TextBlock_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            RevitPnIDModelerSettingsDialog.TextBlockPreviewKeyUp(sender, e);
        }
    }
}
