/*
 * Records and replays user actions on a WPF TreeView for the add-in journal. When an item is
 * expanded, collapsed or selected, a handler builds the item's position as a backslash-separated
 * chain of child indices from the root. It passes that path to Record along with the name of the
 * matching Journal method. JournalExpand, JournalCollapse and JournalSelect later turn the path
 * back into a TreeViewItem with GetItem_ and act on it through UI Automation providers. Exceptions
 * raised while recording are written to the journal as comments rather than rethrown.
 */
using AddInJournalClient;
using Autodesk.Revit.Addin.MacroManagerUI.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;


namespace Autodesk.Revit.Addin.MacroManagerUI.Journal
{
    /// <summary>
    /// The attribute associates this journal class with TreeView controls.
    /// </summary>
    [JournalControl(typeof(TreeView))]
    public class WPFTreeView : WPFJournalTreeView
    {
        /// <summary>
        /// Each string names a public handler method of this class, so renaming a handler means
        /// changing its string here too.
        /// </summary>
        public override void AddEventHandlers()
        {
            AddEventHandler(TreeViewItem.ExpandedEvent, "OnExpand");
            AddEventHandler(TreeViewItem.CollapsedEvent, "OnCollapse");
            AddEventHandler(TreeViewItem.SelectedEvent, "OnSelect");
        }

        public void OnCollapse(object sender, RoutedEventArgs e)
        {
            try
            {
                var tv = Get<TreeView>();
                if (tv == null)
                    return;
                // Expanded and Collapsed bubble up from nested items, so OriginalSource rather
                // than sender identifies the item that actually changed.
                var tvi = e.OriginalSource as TreeViewItem;
                if (tvi == null)
                    return;
                var fullPath = this.GetTreeViewItemFullPath_ParentSearch(tv, tvi);
                // A null path means the item could not be traced up to this tree, and nothing is
                // recorded.
                if (fullPath == null)
                { 
                    return; 
                }
                Record(tv, "JournalCollapse", fullPath);
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        public void OnExpand(object sender, RoutedEventArgs e)
        {
            try
            {
                var tv = Get<TreeView>();
                if (tv == null)
                    return;
                var tvi = e.OriginalSource as TreeViewItem;
                if (tvi == null)
                    return;
                var fullPath = this.GetTreeViewItemFullPath_ParentSearch(tv, tvi);
                if (fullPath == null)
                { 
                    return; 
                }
                Record(tv, "JournalExpand", fullPath);
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        public void OnSelect(object sender, RoutedEventArgs e)
        {
            try
            {
                var tv = Get<TreeView>();
                var tvi = e.OriginalSource as TreeViewItem;
                if (tvi == null)
                    return;
                // Same pattern as the other handlers, but the item is checked before the tree; a
                // missing tree or path skips recording.
                if (tv != null)
                {
                    var fullPath = this.GetTreeViewItemFullPath_ParentSearch(tv, tvi);
                    if (fullPath != null)
                    {
                        Record(tv, "JournalSelect", fullPath);
                    }
                }
          
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        /// <summary>
        /// Replays a recorded expand: it locates the item from its index path, scrolls it into
        /// view, then expands it through its automation peer.
        /// </summary>
        public void JournalExpand(string fullPath)
        {
            var item = GetItem_(fullPath);
            var peer = new TreeViewItemAutomationPeer(item);
            LogicalTreeHelper.BringIntoView(item);
            var provider = peer as IExpandCollapseProvider;
            // Leaf items are skipped because the peer cannot expand or collapse an item with no
            // children.
            if (provider != null && provider.ExpandCollapseState != ExpandCollapseState.LeafNode)
            {
                provider.Expand();
            }
        }

        public void JournalCollapse(string fullPath)
        {
            var item = GetItem_(fullPath);
            var peer = new TreeViewItemAutomationPeer(item);
            LogicalTreeHelper.BringIntoView(item);
            var provider = peer as IExpandCollapseProvider;
            if (provider != null && provider.ExpandCollapseState != ExpandCollapseState.LeafNode)
            {
                provider.Collapse();
            }
        }

        /// <summary>
        /// Replays a recorded selection; nothing happens if the peer does not expose
        /// ISelectionItemProvider.
        /// </summary>
        public void JournalSelect(string fullPath)
        {
            var item = GetItem_(fullPath);
            var peer = new TreeViewItemAutomationPeer(item);
            LogicalTreeHelper.BringIntoView(item);
            var provider = peer as ISelectionItemProvider;
            provider?.Select();
        }

        /// <summary>
        /// Walks down from the tree root, taking one index per path segment; for example, "2\0"
        /// takes the third root item and then its first child. int.Parse throws on a non-numeric
        /// segment, and Items[i] throws on an out-of-range index.
        /// </summary>
        private TreeViewItem GetItem_(string fullpath)
        {
            var indices = fullpath.Split('\\');
            ItemsControl ic = Get<TreeView>();
            foreach (var item in indices)
            {
                var i = int.Parse(item);
                ic = TreeViewUtilities.GetTreeViewItem(ic, ic.Items[i]);
            }
            return (TreeViewItem)ic;
        }

        /// <summary>
        /// Builds the index path from the bottom up: the item's index in its parent comes first,
        /// and each ancestor's index is then prefixed with a backslash. For example, an item at
        /// index 1 under root item 3 gives "1", then "3\1".
        /// </summary>
        private string GetTreeViewItemFullPath_ParentSearch(TreeView root, TreeViewItem item)
        {
            ItemsControl ic = item;
            var par = TreeViewUtilities.GetTreeViewParent(item);
            // The null checks come after GetTreeViewParent has already been called with item.
            if (root == null || item == null || par == null) { return null; }
            var index = (par as ItemsControl).ItemContainerGenerator.IndexFromContainer(item);
            var s = index.ToString();
            ic = (ItemsControl)par;
            // The loop stops only at this exact root instance; if the parent chain runs out first,
            // the method returns null.
            while (ic != root)
            {
                if (ic == null || TreeViewUtilities.GetTreeViewParent(ic) == null)
                    return null;
                s = (TreeViewUtilities.GetTreeViewParent(ic) as ItemsControl).ItemContainerGenerator.IndexFromContainer(ic) + "\\" + s;
                ic = (ItemsControl)TreeViewUtilities.GetTreeViewParent(ic);
            }
            return s;
        }
    }
}
