// Stand-in for the viewer core library: the hierarchy of changed objects as the changes pane shows it: the model view's
// object trees cut down to the changed objects and the objects above them.
using System.Collections.Generic;
using System.Linq;
using LightboxCore.Model;

namespace LightboxCore
{
    public static class ChangesPresentationHelper
    {
        /// <summary>The change type as the changes page names it: "added", "modified" or "deleted".</summary>
        public static string GetChangeType(ChangeTypeEnum changeType) =>
            changeType == ChangeTypeEnum.ADD ? "added" : changeType == ChangeTypeEnum.MODIFY ? "modified" : "deleted";

        /// <summary>
        /// Each object tree cut down to the objects with a change (matched by their id in the viewer's data of the version
        /// the change is seen in, deleted objects in the previous one, else by outside id) and the objects above them; trees
        /// without a change are left out.
        /// </summary>
        public static List<Tree<ChangeInfoPresentation>> BuildChangedObjectsHierarchyList(List<ChangeInfo> changes, List<Tree<ModelViewObjectData>> hierarchy)
        {
            var result = new List<Tree<ChangeInfoPresentation>>();
            foreach (var tree in hierarchy ?? new List<Tree<ModelViewObjectData>>())
            {
                var root = Cut(tree.Root, changes);
                if (root != null)
                {
                    result.Add(new Tree<ChangeInfoPresentation>(root));
                }
            }
            return result;
        }

        /// <summary>Merges the source trees into the target list: nodes of the same name and change become one.</summary>
        public static void MergeChangedObjectsTreeLists(List<Tree<ChangeInfoPresentation>> target, List<Tree<ChangeInfoPresentation>> source)
        {
            foreach (var tree in source)
            {
                var same = target.FirstOrDefault(t => Same(t.Root, tree.Root));
                if (same == null)
                {
                    target.Add(tree);
                }
                else
                {
                    Merge(same.Root, tree.Root);
                }
            }
        }

        private static TreeNode<ChangeInfoPresentation> Cut(TreeNode<ModelViewObjectData> node, List<ChangeInfo> changes)
        {
            if (node == null)
            {
                return null;
            }
            var change = changes.FirstOrDefault(c => (c.ChangeType == ChangeTypeEnum.DELETE ? c.PrevLmvId : c.CurrLmvId) == node.Data.LmvId
                || (node.Data.ExternalId != null && c.ExternalId == node.Data.ExternalId));
            var cut = new TreeNode<ChangeInfoPresentation>(new ChangeInfoPresentation { ObjectName = node.Data.Name, Change = change });
            cut.Children.AddRange(node.Children.Select(child => Cut(child, changes)).Where(child => child != null));
            return change != null || cut.Children.Count > 0 ? cut : null;
        }

        private static bool Same(TreeNode<ChangeInfoPresentation> a, TreeNode<ChangeInfoPresentation> b) =>
            a.Data.ObjectName == b.Data.ObjectName && a.Data.Change?.ExternalId == b.Data.Change?.ExternalId;

        private static void Merge(TreeNode<ChangeInfoPresentation> target, TreeNode<ChangeInfoPresentation> source)
        {
            foreach (var child in source.Children)
            {
                var same = target.Children.FirstOrDefault(c => Same(c, child));
                if (same == null)
                {
                    target.Children.Add(child);
                }
                else
                {
                    Merge(same, child);
                }
            }
        }
    }
}
