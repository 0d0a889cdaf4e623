/*
 * Helpers for walking a WPF TreeView's visual tree. One finds the nearest TreeView or TreeViewItem
 * ancestor of an element. Another locates the TreeViewItem whose DataContext is a given view model
 * by recursively realizing item containers. A third runs a depth-first search for the first visual
 * child of a type, which GetTreeViewItem uses when the template lookup finds no items host.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.Revit.Addin.MacroManagerUI.Utilities;

internal static class TreeViewUtilities
{
    /// <summary>
    /// Starts at the element's parent, so the element itself is never returned. The first TreeView
    /// or TreeViewItem ancestor wins, so an element inside an item yields that item rather than the
    /// tree. Returns null when neither is found.
    /// </summary>
    internal static DependencyObject GetTreeViewParent(this DependencyObject item)
    {
        if (item is null)
        {
            return null;
        }

        var parent = VisualTreeHelper.GetParent(item);
        while (parent is not null)
        {
            if (parent is TreeView)
            {
                return parent;
            }

            if (parent is TreeViewItem)
            {
                return parent;
            }

            parent = VisualTreeHelper.GetParent(parent);
        }

        return null;
    }

    /// <summary>
    /// Compares DataContext by reference. Item containers exist only once generated, so collapsed
    /// items are expanded temporarily while their children are searched depth-first. Returns null
    /// when nothing matches or when an exception occurs.
    /// </summary>
    internal static TreeViewItem GetTreeViewItem(ItemsControl container, object viewModel)
    {
        if (container is null)
        {
            return null;
        }

        if (container.DataContext == viewModel)
        {
            return container as TreeViewItem;
        }

        try
        {
            bool wasExpanded = false;
            // wasExpanded marks an item this call expanded, so it can be collapsed again
            // afterwards.
            if (container is TreeViewItem treeViewItem && !treeViewItem.IsExpanded)
            {
                wasExpanded = true;
                container.SetValue(TreeViewItem.IsExpandedProperty, true);
            }

            // Applying the templates, with UpdateLayout as a fallback, makes the items host
            // generate child containers. Without this, ContainerFromIndex would return null for
            // children that were never shown.
            container.ApplyTemplate();
            var itemsPresenter = (ItemsPresenter)container.Template.FindName("ItemsHost", container);
            if (itemsPresenter is not null)
            {
                itemsPresenter.ApplyTemplate();
            }
            else
            {
                itemsPresenter = FindVisualChild<ItemsPresenter>(container);
                if (itemsPresenter is null)
                {
                    container.UpdateLayout();
                    itemsPresenter = FindVisualChild<ItemsPresenter>(container);
                }
            }

            if (itemsPresenter is not null)
            {
                var itemsPanel = (Panel)VisualTreeHelper.GetChild(itemsPresenter, 0);
                var children = itemsPanel.Children;
            }

            var count = container.Items.Count;
            for (int i = 0; i < count; ++i)
            {
                // The cast assumes each container is a TreeViewItem, and children not yet
                // generated come back null and are skipped. BringIntoView scrolls each candidate
                // into view before the search descends into it.
                var item = (TreeViewItem)container.ItemContainerGenerator.ContainerFromIndex(i);
                if (item is not null)
                {
                    item.BringIntoView();
                    var childItem = GetTreeViewItem(item, viewModel);
                    if (childItem is not null)
                    {
                        return childItem;
                    }

                    if (wasExpanded)
                    {
                        container.SetValue(TreeViewItem.IsExpandedProperty, false);
                    }
                }
            }

            // Collapses the item again when nothing under it matched.
            if (wasExpanded)
            {
                container.SetValue(TreeViewItem.IsExpandedProperty, false);
            }
        }
        catch
        {
            // Existing views might be inaccessible because they get closed at any time
        }

        return null;
    }

    /// <summary>
    /// Searches depth-first in pre-order, so a child's descendants are checked before its next
    /// sibling. The visual passed in is not itself tested. Returns null when no descendant is of
    /// type T.
    /// </summary>
    public static T FindVisualChild<T>(Visual visual)
        where T : Visual
    {
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
        {
            var child = (Visual)VisualTreeHelper.GetChild(visual, i);
            if (child is not null)
            {
                if (child is T dependencyObject)
                {
                    return dependencyObject;
                }

                var childOfChild = FindVisualChild<T>(child);
                if (childOfChild is not null)
                {
                    return childOfChild;
                }
            }
        }

        return null;
    }
}
