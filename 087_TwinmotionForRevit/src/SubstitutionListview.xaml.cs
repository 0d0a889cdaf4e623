/*
 * Keeps the selected substitution visible in whichever of the list view or grid view is active.
 * The control subscribes to the view model's scroll request when it loads and unsubscribes when it
 * unloads. It also scrolls on load, on each visibility change and on each request, and every path
 * ends in one helper that picks the view matching the view model's layout type.
 */
namespace TwinmotionForRevit
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SubstitutionListview.xaml
    /// </summary>
    public partial class SubstitutionListview : UserControl
    {
        public SubstitutionListview()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The subscription is made only if the DataContext is already a SubstitutionViewModel at
        /// load time. Unloading removes the handler so the view model no longer holds a reference
        /// to this control.
        /// </summary>
        private void OnListViewLoaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is SubstitutionViewModel viewModel)
            {
                viewModel.ScrollToSelectedItemRequested += this.OnScrollToSelectedItemRequested;
            }

            this.ScrollToSelctedItem();
        }

        private void OnListViewUnloaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is SubstitutionViewModel viewModel)
            {
                viewModel.ScrollToSelectedItemRequested -= this.OnScrollToSelectedItemRequested;
            }
        }

        private void OnScrollToSelectedItemRequested(object? sender, EventArgs e)
        {
            this.ScrollToSelctedItem();
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.ScrollToSelctedItem();
        }

        private void ScrollToSelctedItem()
        {
            if (DataContext is SubstitutionViewModel viewModel)
            {
                // Only the view matching LayoutType is scrolled; Grid, and any layout value other
                // than List, goes to SubGridView.
                if (viewModel.LayoutType == SubstitutionLayoutType.List)
                {
                    SubListView.ScrollIntoView(viewModel.SelectedSubstitution);
                }
                else
                {
                    SubGridView.ScrollIntoView(viewModel.SelectedSubstitution);
                }
            }
        }
    }
}
