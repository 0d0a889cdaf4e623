/*
 * Makes a TreeView's selection bindable in both directions. When the user selects a node, the
 * tree's SelectedItemChanged event copies the new item into the SelectedItem dependency property.
 * When a binding sets that property, the matching TreeViewItem is found, laid out if needed,
 * scrolled into view if it lies outside the visible height, and selected. OnAttached hooks the
 * tree's event and OnDetaching unhooks it.
 */
using Autodesk.Revit.Addin.MacroManagerUI.Utilities;
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Revit.Addin.MacroManagerUI.Controls
{
    /// <summary>
    /// A behavior to make TreeView selections into bindable TreeView selections
    /// </summary>
    public class BindableSelectedItemBehavior : Behavior<TreeView>
    {

        /// <summary>
        /// Registered with a null default and a change callback, so every value change, whether
        /// from the tree or from a binding, goes through OnSelectedItemChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
        DependencyProperty.Register("SelectedItem", typeof(object), typeof(BindableSelectedItemBehavior), new UIPropertyMetadata(null, OnSelectedItemChanged));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var item = e.NewValue as TreeViewItem;
            var thisBehaviorInstance = sender as BindableSelectedItemBehavior;
            TreeView? treeViewInstance = thisBehaviorInstance?.AssociatedObject;

            if (treeViewInstance is null)
            {
                return;
            }

            // A bound value is usually a data item, not a container, so its TreeViewItem is looked
            // up. When the new value is null, the old value's container is found instead, so that
            // it can be deselected below.
            if (item == null)
                item = TreeViewUtilities.GetTreeViewItem(treeViewInstance,
                    (e.NewValue != null) ? e.NewValue : e.OldValue);
            if (item != null)
            {
                // A width of 0 means the item has not been laid out yet; UpdateLayout gives the
                // transform below real positions.
                if (item.ActualWidth == 0)
                {
                    treeViewInstance.UpdateLayout();
                }

                var scrollView = TreeViewUtilities.FindVisualChild<ScrollViewer>(treeViewInstance);
                if (scrollView != null)
                {
                    var y = scrollView.VerticalOffset;
                    var p = item.TransformToAncestor(treeViewInstance).Transform(new Point(0, y));
                    double verticalPos = p.Y;
                    // The check subtracts the offset to get the item's top relative to the tree's
                    // viewport. For example, with offset 100, p.Y 450 and height 300, 350 exceeds
                    // 300, so it scrolls to 450.
                    if (verticalPos - y < 0 || verticalPos - y > treeViewInstance.ActualHeight)
                        scrollView.ScrollToVerticalOffset(verticalPos);
                }
                // Selects the item for a non-null value and deselects the old item when the value
                // is cleared.
                item.IsSelected = (e.NewValue != null);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
                AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
        }

        private void OnTreeViewSelectedItemChanged(object sender,
                RoutedPropertyChangedEventArgs<object> e)
        {
            SelectedItem = e.NewValue;
        }
    }
}
