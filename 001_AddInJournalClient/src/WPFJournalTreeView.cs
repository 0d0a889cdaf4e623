/*
 * Records expand, collapse and select actions on TreeViewItems and reapplies them by path. Each
 * handler finds the owning TreeView through its ParentTreeView property. It then builds a
 * backslash-separated chain of child indexes from that TreeView down to the item, and records the
 * action against the TreeView rather than the item. Collapse, Expand and Select walk the same
 * chain from Get<TreeView>() through GetItem, then act through the item's UI Automation peer.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace AddInJournalClient
{
    [JournalControlAttribute(typeof(TreeViewItem))]
    public class WPFJournalTreeView : WPFJournalControl
    {
        /***********************************************************************************************************/

        public override void AddEventHandlers()
        {
            AddEventHandler(TreeViewItem.ExpandedEvent, "OnExpanded");
            AddEventHandler(TreeViewItem.CollapsedEvent, "OnCollapsed");
            AddEventHandler(TreeViewItem.SelectedEvent, "OnSelected");
        }

        /// <summary>
        /// Builds the path from the item upward. At each level it prepends the child's index within
        /// its logical Parent, until it reaches root. An item at 3 under an item at 0 under a
        /// top-level item at 2 gives "2\0\3". It returns null for a null root or item, or when a
        /// Parent link ends before reaching root.
        /// </summary>
        public string GetTreeViewItemFullPath(TreeView root, TreeViewItem item)
        {
            ItemsControl control = item;

            if (root is null || item is null || item.Parent is null)
                return null;
            string fullPath;

            // Store the indexes so we can use them to create our path
            int index = ((ItemsControl)item.Parent).ItemContainerGenerator.IndexFromContainer(item);
            fullPath = index.ToString();

            control = (ItemsControl)item.Parent;

            // We need to back track all the way up from a treeview item to the top level treeview
            while (control != root)
            {
                if( control is null || control.Parent is null)
                    return null;
                // Each step goes one level up, so the path is built right to left.
                fullPath = ((ItemsControl)control.Parent).ItemContainerGenerator.IndexFromContainer(control).ToString() + @"\" + fullPath;
                control = (ItemsControl)control.Parent;
            }
            return fullPath;
        }

        /// <summary>
        /// Returns null unless the wrapped control is a TreeViewItem. Otherwise it reads the item's
        /// ParentTreeView property by name through ReflectionUtil.
        /// </summary>
        TreeView GetTreeView( )
        {
            if (!(WPFControl is TreeViewItem))
                return null;
            TreeView treeView = (TreeView)ReflectionUtil.GetProperty<TreeViewItem>(WPFControl, "ParentTreeView");

            return treeView;
        }

        /// <summary>
        /// The order is: focus check, owning TreeView, path. Each step that fails returns silently,
        /// so nothing partial is recorded.
        /// </summary>
        public void OnCollapsed(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsControlFocused(false))
                    return;

                TreeView root = GetTreeView();
                if (root is null)
                    return;
                string fullPath = GetTreeViewItemFullPath(root, Get<TreeViewItem>());
                if (fullPath is null)
                    return;
                // The record is made against root, because GetItem resolves the path starting from
                // a TreeView.
                Record(root, "Collapse", fullPath);
            }
            catch (Exception e1)
            {
                JournalWriter.WriteComment(e1.ToString());
            }

        }
        public void OnExpanded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsControlFocused(false))
                    return;

                TreeView root = GetTreeView();
                if (root is null)
                    return;
                string fullPath = GetTreeViewItemFullPath(root, Get<TreeViewItem>());
                if (fullPath is null)
                    return;
                // Same steps as OnCollapsed, recording Expand with the same path format.
                Record(root, "Expand", fullPath);
            }
            catch (Exception e1)
            {
                JournalWriter.WriteComment(e1.ToString());
            }
        }
        public void OnSelected(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsControlFocused(false))
                    return;

                TreeView root = GetTreeView();
                if (root is null)
                    return;
                string fullPath = GetTreeViewItemFullPath(root, Get<TreeViewItem>());
                if (fullPath is null)
                    return;
                // Same steps again, recording Select.
                Record(root, "Select", fullPath);
            }
            catch (Exception e1)
            {
                JournalWriter.WriteComment(e1.ToString());
            }
        }
        /// <summary>
        /// Walks Items by each index in turn, so "2\0\3" is read as Items[2], then that item's
        /// Items[0], then its Items[3]. The cast requires every entry to be an ItemsControl, as
        /// when TreeViewItems are placed directly in Items. int.Parse throws on a non-numeric
        /// segment.
        /// </summary>
        public TreeViewItem GetItem(string fullpath)
        {
            var items = fullpath.Split('\\');
            ItemsControl item = Get<TreeView>();
            for (int i = 0; i < items.Length; i++)
            {
                int ii = int.Parse(items[i]);
                item = (ItemsControl)item.Items[ii];
            }
            return (TreeViewItem)item;
        }
        public void Collapse(string fullpath)
        {
            TreeViewItem item = GetItem(fullpath);
            var itemAutomationPeer = new TreeViewItemAutomationPeer(item);
            // The item is brought into view before the automation peer acts on it.
            LogicalTreeHelper.BringIntoView(item);
            IExpandCollapseProvider expandCollapseProvider = itemAutomationPeer;
            // The IExpandCollapseProvider on a TreeViewItem's peer collapses the item.
            expandCollapseProvider.Collapse();
        }
        public void Expand(string fullpath)
        {
            TreeViewItem item = GetItem(fullpath);
            var itemAutomationPeer = new TreeViewItemAutomationPeer(item);
            LogicalTreeHelper.BringIntoView(item);
            IExpandCollapseProvider expandCollapseProvider = itemAutomationPeer;
            // Expands the item through its automation peer, the same way Collapse does.
            expandCollapseProvider.Expand();
        }
        public void Select(string fullpath)
        {
            TreeViewItem item = GetItem(fullpath);
            var itemAutomationPeer = new TreeViewItemAutomationPeer(item);
            LogicalTreeHelper.BringIntoView(item);
            ISelectionItemProvider selectionItemProvider = itemAutomationPeer;
            // The ISelectionItemProvider on the peer selects this item in its TreeView.
            selectionItemProvider.Select();
        }
    }
}
