using AddInManagerDB.ViewModel;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using AddInManagerDB.UI;

namespace AddInManagerDB.Controls {
    /// <summary>
    /// The tree-like datagrid control used for displaying Add-Ins.
    /// </summary>
    public partial class AddInsDataGridControl : System.Windows.Controls.UserControl {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public AddInsDataGridControl () {
            InitializeComponent ();
        }

        /// <summary>
        /// Disables the "Selected" behavior for the datagrid items, when an item is selected.
        /// </summary>
        /// <param name="sender">The datagrid control, in which a selection change took place.</param>
        /// <param name="e">Information about the selection change.</param>
        private void DataGrid_SelectionChanged ( object sender , SelectionChangedEventArgs e ) {
            // Reset the selection, in case an item has been selected
            DataGrid grid = sender as DataGrid;
            if ( grid != null ) {
                grid.SelectedItem = null;
            }
        }

        /// <summary>
        /// Sorts the datagrid content, using the currently bound view model.
        /// </summary>
        /// <param name="sender">The datagrid control.</param>
        /// <param name="e">Information about the event.</param>
        private void SortDataGrid ( object sender , DataGridSortingEventArgs e ) {
            // Get the view model, bound to the grid
            if ( !( this.DataContext is AddInManagerViewModel viewModel ) ) {
                return;
            }

            try {
                // Sort the data set associated with the datagrid
                DataGridColumn column = e.Column;
                // Any direction other than ascending, including the unsorted null state, starts a
                // new ascending sort; only a second click on an ascending column reverses it.
                ListSortDirection direction = ( column.SortDirection != ListSortDirection.Ascending ) ? ListSortDirection.Ascending : ListSortDirection.Descending;

                // Sort the datagrid content
                Sort ( viewModel , column.SortMemberPath , direction );

                // Keep track of the sortation info, for easily refreshing the datagrid bindings
                e.Handled = true;
                // Marking the event handled stops the grid's built-in sort of the collection view;
                // the arrow is set by hand so the next click can read the current direction.
                column.SortDirection = direction;
            }
            catch ( Exception exception ) {
                AddInManagerWindow.HandleException?.Invoke ( new Exception ( "Failed to sort the Add-ins list." , exception ) );
            }
        }

        /// <summary>
        /// Sorts the Add-Ins list, using the selected column and direction.
        /// </summary>
        /// <param name="viewModel">The view model bound to the datagrid control.</param>
        /// <param name="sortMemberPath">The binding path of the column.</param>
        /// <param name="direction">The direction of the sorting.</param>
        internal static void Sort ( AddInManagerViewModel viewModel , string sortMemberPath , ListSortDirection direction ) {
            // Replacing the collection below loses the expanded state, so expanded items are
            // captured first and re-expanded on the new collection.
            var expandedItemViewModels = viewModel.AddinsDataManager.Where ( item => item.IsExpanded ).ToList();

            // Collapsing everything before the swap keeps child rows from staying expanded while
            // the list is rebuilt.
            viewModel.ExpandAllItemsState = false;
            
            List<AddInItemViewModel> sortedList = Sort ( viewModel.AddinsDataManager.ToList () , sortMemberPath , direction );

            // A new collection is assigned instead of reordering in place, so the view source
            // rebinds and reapplies the filter to the sorted list.
            viewModel.AddinsDataManager = new ObservableCollection<AddInItemViewModel> ( sortedList );
            expandedItemViewModels.ForEach ( item => item.IsExpanded = true );
        }

        /// <summary>
        /// Sorts the Add-Ins list, using the selected column and direction.
        /// </summary>
        /// <param name="items">The list of Add-Ins which will be sorted.</param>
        /// <param name="sortMemberPath">The binding path of the column.</param>
        /// <param name="direction">The direction of the sorting.</param>
        private static List<AddInItemViewModel> Sort ( List<AddInItemViewModel> items , string sortMemberPath , ListSortDirection direction ) {
            // The sort key is read by property name, so a missing property gives null for every
            // item and the order is left unchanged, since LINQ ordering is stable.
            var sortedItems = direction == ListSortDirection.Descending
                              ? items.OrderByDescending ( item => GetValue ( item , sortMemberPath ) ).ToList ()
                              : items.OrderBy ( item => GetValue ( item , sortMemberPath ) ).ToList ();

            // Children are sorted recursively with the same key and direction, so every level of
            // the tree follows the chosen column.
            foreach ( var item in sortedItems ) {
                if ( item.HasChildren ) {
                    item.Children = Sort ( item.Children , sortMemberPath , direction );
                }
            }

            return sortedItems;
        }

        /// <summary>
        /// Retrieves a value from an item's property, through Reflection.
        /// </summary>
        /// <param name="obj">The object whose property will be retrieved.</param>
        /// <param name="m_sortMemberPath">The name of the property.</param>
        /// <returns></returns>
        private static object? GetValue ( object obj , string m_sortMemberPath ) {
            // Any null step, whether the object or the property lookup, gives null instead of
            // throwing.
            return obj?.GetType ()?.GetProperty ( m_sortMemberPath )?.GetValue ( obj , null );
        }

        /// <summary>
        /// Filters the DataGrid, based on the text content provided by the user.
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">Information regarding the event.</param>
        private void FilterDataGrid ( object sender , FilterEventArgs e ) {
            try {
                // Looking for ViewModels
                if ( !( e.Item is AddInItemViewModel item ) ) {
                    return;
                }

                bool HasSearchText = !string.IsNullOrWhiteSpace ( textBox_Search.Text );
                // Reading Value assumes the checkbox is never in the indeterminate state; a null
                // there throws and goes to the catch below.
                bool IsChecked = checkbox_Show_Selected.IsChecked.Value;
                if ( !HasSearchText && !IsChecked ) {
                    e.Accepted = true;
                    return;
                }

                // If the selection filter is active, optionally combined with the text filter
                if ( IsChecked ) {
                    // An item with an undetermined enabled state counts as enabled, so partly
                    // enabled groups stay visible under the enabled-only filter.
                    e.Accepted = (!item.IsEnabled.HasValue || item.IsEnabled.Value) && (!HasSearchText || ContainsText(item, textBox_Search.Text));
                }
                // If only the text filter is active
                else {
                    e.Accepted = ContainsText ( item , textBox_Search.Text );
                }
            }
            catch ( Exception exception ) {
                AddInManagerWindow.HandleException?.Invoke ( new Exception ( "Failed to filter the Add-ins list." , exception ) );
            }
        }

        /// <summary>
        /// Checks whether the specified text is matching the AddInItemViewModel's contents.
        /// </summary>
        /// <param name="addInItem">The current Add-In item, to be tested.</param>
        /// <param name="text">The text to be considered.</param>
        /// <returns>True, if a match has been found.</returns>
        private static bool ContainsText ( AddInItemViewModel addInItem , string text ) {
            // A parent matches when any descendant matches, so groups stay visible while searching
            // for one of their children.
            if ( addInItem.AddInName.IndexOf ( text , StringComparison.OrdinalIgnoreCase ) >= 0 ||
                addInItem.VendorName.IndexOf ( text , StringComparison.OrdinalIgnoreCase ) >= 0 ) {
                return true;
            }
            else {
                foreach ( var childItem in addInItem.Children ) {
                    bool foundInChild = ContainsText ( childItem , text );
                    if ( foundInChild ) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Updates the Add-Ins datagrid, under the hood.
        /// </summary>
        /// <param name="sender">The DataGrid.</param>
        /// <param name="e">Information about the event.</param>
        private void OnFilterApplied ( object sender , RoutedEventArgs e ) {
            if ( !( DataContext is AddInManagerViewModel viewModel ) ) {
                return;
            }

            // Items are expanded whenever the filter changes, so matches found only in children
            // are not hidden inside collapsed parents.
            viewModel.ExpandAllItemsState = true;
            RefreshAddInsList ();
        }

        /// <summary>
        /// Refreshes the Add-Ins list, after a check box inside the datagrid has been clicked.
        /// </summary>
        /// <param name="sender">The check box that has been clicked.</param>
        /// <param name="e">Information about the event.</param>
        private void RefreshDataGrid ( object sender , RoutedEventArgs e ) {
            RefreshAddInsList ();
        }

        /// <summary>
        /// Refreshes the data, bound to the datagrid.
        /// </summary>
        private void RefreshAddInsList ()
        {
            try
            {
                if (!(DataContext is AddInManagerViewModel viewModel))
                {
                    return;
                }

                (ExpandableDataGrid.ItemsSource as ListCollectionView)?.Refresh();

                // When the filter leaves no rows, the expand-all state is cleared so it does not
                // report an expanded tree that shows nothing.
                if (ExpandableDataGrid.ItemsSource is ListCollectionView listCollectionView && listCollectionView.Count == 0)
                {
                    viewModel.ExpandAllItemsState = false;
                }
            }
            catch (Exception exception)
            {
                AddInManagerWindow.HandleException?.Invoke(new Exception("Failed to refresh the Add-ins list.", exception));
            }
        }
    }
}
