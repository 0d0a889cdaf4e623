/*
 * Code-behind for a WPF control whose grid lists ObjectMapping rows under a
 * TabbedObjectMappingViewModel. The add and refresh buttons, and binding updates on
 * DummyButtonForRouting, all scroll the grid to the row index held in that button's Tag. The
 * filter buttons switch the view model's FiteringType on or off and then raise change
 * notifications so the grid and the buttons redraw. A key press selects the first row whose
 * PnIDDisplayName starts with that key. BindingProxy holds one Data value so XAML can reach it
 * through a resource.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using ArrayOfSystemString = System.Collections.ObjectModel.ObservableCollection<string>;

using RevitModelingHost.ViewModels;

namespace RevitModelingHost.Views
{
    /// <summary>
    /// TabbedObjectMappingUserControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class TabbedObjectMappingUserControl : UserControl
    {
        public TabbedObjectMappingUserControl()
        {
            InitializeComponent();
        }

        #region Record Button Event Handlers

        /// <summary>
        /// Both record buttons only scroll here, so the row change itself has to come through the
        /// button's command or binding.
        /// </summary>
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
                int selectedRowIndex = (int)DummyButtonForRouting.Tag; //WARNING: This is a bit of a substitution for finding out what the CollectionIndex is.  When you call this from within a button click event on passes (IEnumerable), it doesn't give the most accurate collection index as the enumerator hasn't been reset yet.  (See why Tag is significant in other code)

                // An empty grid skips the scroll. A Tag that is not a boxed int, or an index out
                // of range, throws, and the catch below swallows it, so no scroll happens.
                if (MainDataGrid.Items.Count > 0)
                {
                    MainDataGrid.ScrollIntoView(MainDataGrid.Items[selectedRowIndex]);
                }
            }
            catch
            {
                //Don't care.  I just don't want it to crash if it can't scroll in there.
            }
        }

        /// <summary>
        /// WPF raises SourceUpdated and TargetUpdated only on bindings that set
        /// NotifyOnSourceUpdated or NotifyOnTargetUpdated, so the binding that writes the Tag
        /// decides when these run.
        /// </summary>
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
        #endregion

        #region Filter Event Handlers

        /// <summary>
        /// Raising CurrentObjectMapping makes the grid read the list again for the new filter. The
        /// four flag names make every filter button show its new checked state.
        /// </summary>
        private void refreshFilterButtons(TabbedObjectMappingViewModel vm)
        {
            vm.RaisePropertyChanged("CurrentObjectMapping");
            vm.RaisePropertyChanged("IsFilteringNotMapped");
            vm.RaisePropertyChanged("IsFilteringVolve");
            vm.RaisePropertyChanged("IsFilteringFittingReducer");
            vm.RaisePropertyChanged("IsFilteringSpecialItem");

            // RME 파트 속성에 값이 없을 때 편집 안되도록 수정  
             foreach (ObjectMapping item in vm.CurrentObjectMapping)
            {
                item.RaisePropertyChanged("AccessoryMappingObjVisility");
            }
        }

        /// <summary>
        /// Each filter button toggles its own filter. For example, clicking Not Mapped while
        /// IsFilteringNotMapped is true sets NoFilter. Clicking it while another filter is active
        /// replaces that filter with NotMapped, so only one filter applies at a time. The view
        /// model is read with as, so every handler expects DataContext to be a
        /// TabbedObjectMappingViewModel.
        /// </summary>
        private void Filter_NotMapped_Clicked(object sender, RoutedEventArgs e)
        {
            TabbedObjectMappingViewModel vm = this.DataContext as TabbedObjectMappingViewModel;
            if (vm.IsFilteringNotMapped)
                vm.FiteringType = TabbedObjectMappingViewModel.FilterType.NoFilter;
            else
                vm.FiteringType = TabbedObjectMappingViewModel.FilterType.NotMapped;
            refreshFilterButtons(vm);
        }

        private void Filter_Volve_Clicked(object sender, RoutedEventArgs e)
        {
            TabbedObjectMappingViewModel vm = this.DataContext as TabbedObjectMappingViewModel;
            if (vm.IsFilteringVolve)
                vm.FiteringType = TabbedObjectMappingViewModel.FilterType.NoFilter;
            else
                vm.FiteringType = TabbedObjectMappingViewModel.FilterType.Volve;
            refreshFilterButtons(vm);
        }

        private void Filter_Fitting_Clicked(object sender, RoutedEventArgs e)
        {
            TabbedObjectMappingViewModel vm = this.DataContext as TabbedObjectMappingViewModel;
            if (vm.IsFilteringFittingReducer)
                vm.FiteringType = TabbedObjectMappingViewModel.FilterType.NoFilter;
            else
                vm.FiteringType = TabbedObjectMappingViewModel.FilterType.FittingReducer;
            refreshFilterButtons(vm);
        }

        private void Filter_Special_Item_Clicked(object sender, RoutedEventArgs e)
        {
            TabbedObjectMappingViewModel vm = this.DataContext as TabbedObjectMappingViewModel;
            if (vm.IsFilteringSpecialItem)
                vm.FiteringType = TabbedObjectMappingViewModel.FilterType.NoFilter;
            else
                vm.FiteringType = TabbedObjectMappingViewModel.FilterType.SpecialItem;
            refreshFilterButtons(vm);
        }

        #endregion

        private void MainDataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            // The enum name of the key is the search prefix. Pressing P gives "P", which matches a
            // display name of "Pump" once it is upper-cased to "PUMP". Number keys give names such
            // as "D1", not "1".
            string key = e.Key.ToString();

            //if source is a combobox, ignore string searching
            if (e.OriginalSource is ComboBoxItem)
            {
                return;
            }

            //iterate thru list to find first string match
            foreach (var item in this.MainDataGrid.Items)
            {
                string value = (item as ObjectMapping).PnIDDisplayName;
                if (value.ToString().ToUpper().StartsWith(key))
                {
                    // Scrolling to the last row first means the next ScrollIntoView moves back up
                    // to the match. Each UpdateLayout builds the rows right away, so
                    // ContainerFromItem can find the row for the item.
                    this.MainDataGrid.ScrollIntoView(this.MainDataGrid.Items[this.MainDataGrid.Items.Count - 1]);
                    this.MainDataGrid.UpdateLayout();

                    this.MainDataGrid.SelectedItem = item;
                    this.MainDataGrid.ScrollIntoView(item);
                    this.MainDataGrid.UpdateLayout();
                    DataGridRow dgr = (DataGridRow)this.MainDataGrid.ItemContainerGenerator.ContainerFromItem(item);
                    // Moving focus to the next element takes keyboard focus from the row into its
                    // first cell.
                    dgr.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                    return;
                }
            }
        }
    }

    /// <summary>
    /// As a Freezable, the proxy can sit in resources and still take part in data binding, so
    /// elements outside the visual tree can bind through Data.
    /// </summary>
    public class BindingProxy : System.Windows.Freezable
    {
        #region Overrides of Freezable

        /// <summary>
        /// Freezable needs this factory to create new instances when it clones the object.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        #endregion

        public static readonly System.Windows.DependencyProperty DataProperty = System.Windows.DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
