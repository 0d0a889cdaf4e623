/*
 * Converts tree nodes to backslash-separated text paths and back, and computes client points for
 * clicking a node's label, image or state image. GetFullPath joins ancestor texts. FindTreeNode
 * compares those paths while walking the tree. ComputeClickPoint derives a point from the node's
 * bounds and checks it with the TreeView's HitTest before returning it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace AddInJournalClient
{
    class TreeViewUtil
    {
        /// <summary>
        /// Recurses to the root before appending, so ancestors come first and a separator is added
        /// only below a parent; a root "A" with child "B" yields "A\B".
        /// </summary>
        private static void GetFullPath(TreeNode node, StringBuilder path, string pathSeparator)
        {
            if (node.Parent != null)
            {
                GetFullPath(node.Parent, path, pathSeparator);
                path.Append(pathSeparator);
            }
            path.Append(node.Text);
        }

        public static string GetFullPath(TreeNode node)
        {
            StringBuilder path = new StringBuilder();
            GetFullPath(node, path, "\\");
            return path.ToString();
        }


        /// <summary>
        /// Find TreeNode by its full path
        /// </summary>
        /// <param name="nodes"></param>
        /// <returns></returns>
        public static TreeNode FindTreeNode(TreeNodeCollection nodes, string fullPath)
        {
            // Depth-first: an exact match takes that node, a prefix match descends into the
            // children, and the first non-null result ends the loop. For "AB\C", node "A" is also
            // a prefix, finds nothing below, and the loop moves on; null means no match.
            TreeNode result = null;
            foreach (TreeNode node in nodes)
            {
                string nodeFullPath = GetFullPath(node);
                if (nodeFullPath.Equals(fullPath))
                {
                    result = node;
                }
                else if (fullPath.StartsWith(nodeFullPath))
                {
                    result = FindTreeNode(node.Nodes, fullPath);
                }

                if (result != null)
                {
                    break;
                }
            }

            return result;
        }

        public static Point ComputeClickPoint(TreeNode node, TreeViewHitTestLocations hit)
        {
            Rectangle bounds = node.Bounds;
            int x = bounds.X;
            int y = bounds.Y + bounds.Height / 2;

            if (hit == TreeViewHitTestLocations.Label)
            {
                x = x + bounds.Width / 2;
            }
            else if (hit == TreeViewHitTestLocations.Image)
            {
                // The TreeView only has one image going forward.
                if (node.TreeView.ImageList != null)
                {
                    // This code assumes that the image height is the same as the images width.
                    Image img = node.TreeView.ImageList.Images[0];
                    // Moves left by half the first image's width; with bounds X=40 and a 16-pixel
                    // image, x becomes 32. Without an image list, half the bounds height is used.
                    x = x - img.Width / 2;
                }
                else
                {
                    x = x - bounds.Height / 2;
                }
            }
            else if (hit == TreeViewHitTestLocations.StateImage)
            {
                if (node.TreeView.ImageList != null)
                {
                    Image img = node.TreeView.ImageList.Images[0];
                    // The state image lies further left, so the normal image's full width is
                    // skipped before the half-width step.
                    x = x - img.Width;
                }
                if (node.TreeView.StateImageList != null)
                {
                    Image img = node.TreeView.StateImageList.Images[0];
                    x = x - img.Width / 2;
                }
                else
                {
                    x = x - bounds.Height / 2;
                }
            }
            else
            {
                throw new ArgumentException("Don't support hit testing.");
            }

            Point point = new Point(x, y);
            // If the point hits another node or part, an ArgumentException is thrown instead.
            TreeViewHitTestInfo info = node.TreeView.HitTest(point);
            if (info.Node != node || info.Location != hit)
            {
                throw new ArgumentException("Compute wrong location");
            }
            return point;
        }
    }
}
