/*
 * Records user actions on a WinForms TreeView as journal calls and replays them. AddEventHandlers
 * binds TreeView events to handlers by name; each handler turns the node into a path with
 * TreeViewUtil.GetFullPath and passes it to Record, under a method name that matches one of the
 * private playback methods below, such as Select, Expand or NodeMouseDown. Those playback methods
 * take their arguments as strings, find the node again with TreeViewUtil.FindTreeNode and call
 * EnsureVisible on it. They then either set TreeView state directly or simulate the mouse at a
 * point from TreeViewUtil.ComputeClickPoint. Handler exceptions are written to the journal as
 * comments instead of being thrown.
 */
using AddInJournalEngine;
using ThisAssembly = AddInJournalClient.AssemblyInfo;

namespace AddInJournalClient
{
    internal class WinformJournalTreeView : WinformJournalControl
    {
        /// <summary>
        /// Event names and handler names are given as strings, so a renamed handler silently stops
        /// matching; note that NodeMouseDoubleClick is bound to OnNodeDoubleMouseClick.
        /// </summary>
        public override void AddEventHandlers()
        {
            AddEventHandler("BeforeSelect", "OnBeforeSelect");
            AddEventHandler("BeforeCheck", "OnBeforeCheck");
            AddEventHandler("BeforeExpand", "OnBeforeExpand");
            AddEventHandler("BeforeCollapse", "OnBeforeCollapse");
            AddEventHandler("MouseDown", "OnMouseDown");
            AddEventHandler("NodeMouseClick", "OnNodeMouseClick");
            AddEventHandler("NodeMouseDoubleClick", "OnNodeDoubleMouseClick");
            AddEventHandler("NodeMouseHover", "OnNodeMouseHover");
        }

        private void OnNodeMouseClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
        {
            try
            {
                // Nothing is recorded unless IsControlFocused(true) returns true.
                if (IsControlFocused(true))
                {
                    System.Windows.Forms.TreeViewHitTestInfo hitInfo = Get<System.Windows.Forms.TreeView>().HitTest(e.Location);
                    // Only hits on the state image, label or image of a node are recorded, so
                    // clicks on the plus/minus sign, the indent or the blank area right of a label
                    // leave no journal entry.
                    if (hitInfo.Node != null && (hitInfo.Location == System.Windows.Forms.TreeViewHitTestLocations.StateImage ||
                        hitInfo.Location == System.Windows.Forms.TreeViewHitTestLocations.Label ||
                        hitInfo.Location == System.Windows.Forms.TreeViewHitTestLocations.Image))
                    {
                        string fullPath = TreeViewUtil.GetFullPath(hitInfo.Node);
                        // Writes NodeMouseUp with the path, hit location and button, which
                        // playback hands to the three-argument NodeMouseUp method below.
                        Record("NodeMouseUp", fullPath, hitInfo.Location, e.Button);
                    }
                }
            }
            catch (System.Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        private void OnNodeDoubleMouseClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
        {
            try
            {
                // Same focus guard as the single-click handler.
                if (IsControlFocused(true))
                {
                    System.Windows.Forms.TreeViewHitTestInfo hitInfo = Get<System.Windows.Forms.TreeView>().HitTest(e.Location);
                    // Uses the same hit-location filter as the single-click handler.
                    if (hitInfo.Node != null && (hitInfo.Location == System.Windows.Forms.TreeViewHitTestLocations.StateImage ||
                        hitInfo.Location == System.Windows.Forms.TreeViewHitTestLocations.Label ||
                        hitInfo.Location == System.Windows.Forms.TreeViewHitTestLocations.Image))
                    {
                        string fullPath = TreeViewUtil.GetFullPath(hitInfo.Node);
                        // Writes the same NodeMouseUp entry as a single click, with no click
                        // count, so playback cannot tell the two apart.
                        Record("NodeMouseUp", fullPath, hitInfo.Location, e.Button);
                    }
                }
            }
            catch (System.Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        /// <summary>
        /// Raised before the selection changes, so ae.Node is the node about to become selected;
        /// the Select playback method sets SelectedNode to it.
        /// </summary>
        public void OnBeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs ae)
        {
            try
            {
                if (IsControlFocused(true))
                {
                    string fullPath = TreeViewUtil.GetFullPath(ae.Node);
                    Record("Select", fullPath);
                }
            }
            catch (System.Exception e)
            {
                JournalWriter.WriteComment(e.ToString());
            }
        }

        private void OnBeforeCheck(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
        {
            try
            {
                if (IsControlFocused(true))
                {
                    // Mouse-driven check changes are not written here; a click on a checkbox hits
                    // StateImage, so OnMouseDown already records it as NodeMouseDown and replays
                    // it as a click at that spot.
                    if (e.Action == System.Windows.Forms.TreeViewAction.ByMouse) return;

                    string fullPath = TreeViewUtil.GetFullPath(e.Node);
                    // Only non-mouse changes, such as keyboard toggles, reach this line; Check
                    // replays them by inverting the Checked state.
                    Record("Check", fullPath);
                }
            }
            catch (System.Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        private void OnBeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs ae)
        {
            try
            {
                if (IsControlFocused(true))
                {
                    // Raised before the node expands, so the path is taken while the node is still
                    // collapsed; Expand replays it.
                    string fullPath = TreeViewUtil.GetFullPath(ae.Node);
                    Record("Expand", fullPath);
                }
            }
            catch (System.Exception e)
            {
                JournalWriter.WriteComment(e.ToString());
            }
        }

        private void OnBeforeCollapse(object sender, System.Windows.Forms.TreeViewCancelEventArgs ae)
        {
            try
            {
                if (IsControlFocused(true))
                {
                    // Collapse replays this entry by calling TreeNode.Collapse on the node found
                    // from the path.
                    string fullPath = TreeViewUtil.GetFullPath(ae.Node);
                    Record("Collapse", fullPath);
                }
            }
            catch (System.Exception e)
            {
                JournalWriter.WriteComment(e.ToString());
            }
        }

        private void OnBeforeLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs ae)
        {
            try
            {
                if (IsControlFocused(true))
                {
                    // Records the node path and ae.Label under the name BeforeLabelEdit.
                    string fullPath = TreeViewUtil.GetFullPath(ae.Node);
                    Record("BeforeLabelEdit", fullPath, ae.Label);
                }
            }
            catch (System.Exception e)
            {
                JournalWriter.WriteComment(e.ToString());
            }
        }

        private void OnAfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs ae)
        {
            try
            {
                if (IsControlFocused(true))
                {
                    // Records the node path together with the label text from the event.
                    string fullPath = TreeViewUtil.GetFullPath(ae.Node);
                    Record("AfterLabelEdit", fullPath, ae.Label);
                }
            }
            catch (System.Exception e)
            {
                JournalWriter.WriteComment(e.ToString());
            }
        }

        private void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                if (IsControlFocused(true))
                {
                    // HitTest works in TreeView client coordinates, which MouseEventArgs.Location
                    // already uses.
                    System.Windows.Forms.TreeViewHitTestInfo hitInfo = Get<System.Windows.Forms.TreeView>().HitTest(e.Location);
                    if (hitInfo.Node != null && (hitInfo.Location == System.Windows.Forms.TreeViewHitTestLocations.StateImage ||
                        hitInfo.Location == System.Windows.Forms.TreeViewHitTestLocations.Label ||
                        hitInfo.Location == System.Windows.Forms.TreeViewHitTestLocations.Image))
                    {
                        string fullPath = TreeViewUtil.GetFullPath(hitInfo.Node);
                        // Unlike the mouse-up entries, this one also carries e.Clicks, which
                        // NodeMouseDown turns into its single-click flag.
                        Record("NodeMouseDown", fullPath, hitInfo.Location, e.Button, e.Clicks);
                    }
                }
            }
            catch (System.Exception ex) {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        private void OnMouseUp(object sender, System.EventArgs ae)
        {
            try
            {
                System.Windows.Forms.MouseEventArgs e = ae as System.Windows.Forms.MouseEventArgs;
                if (IsControlFocused(true))
                {
                    // Casts the EventArgs to MouseEventArgs to get the location.
                    System.Windows.Forms.TreeViewHitTestInfo hitInfo = Get<System.Windows.Forms.TreeView>().HitTest(e.Location);
                    if (hitInfo.Node != null && (hitInfo.Location == System.Windows.Forms.TreeViewHitTestLocations.StateImage ||
                        hitInfo.Location == System.Windows.Forms.TreeViewHitTestLocations.Label ||
                        hitInfo.Location == System.Windows.Forms.TreeViewHitTestLocations.Image))
                    {
                        string fullPath = TreeViewUtil.GetFullPath(hitInfo.Node);
                        Record("NodeMouseUp", fullPath, hitInfo.Location, e.Button);
                    }
                }
            }
            catch (System.Exception e) {
                JournalWriter.WriteComment(e.ToString());
            }
        }

        private void OnNodeMouseHover(object sender, System.Windows.Forms.TreeNodeMouseHoverEventArgs e)
        {
            try
            {
                // This handler has no IsControlFocused guard, so a hover is recorded whatever that
                // check would return.
                string fullPath = TreeViewUtil.GetFullPath(e.Node);
                Record("NodeMouseHover", fullPath);
            }
            catch (System.Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        private void Select(string fullPath)
        {
            // Finds the node by its recorded full path; EnsureVisible expands its ancestors and
            // scrolls it into view before it is selected.
            System.Windows.Forms.TreeNode nodeToClick = TreeViewUtil.FindTreeNode(Get<System.Windows.Forms.TreeView>().Nodes,fullPath);
            nodeToClick.EnsureVisible();
            Get<System.Windows.Forms.TreeView>().SelectedNode = nodeToClick;
        }

        private void Check(string fullPath)
        {
            System.Windows.Forms.TreeNode nodeToClick = TreeViewUtil.FindTreeNode(Get<System.Windows.Forms.TreeView>().Nodes,fullPath);
            nodeToClick.EnsureVisible();
            // Toggles Checked, as the recorded keyboard action did, so a recorded "Check" can
            // either set or clear a box.
            nodeToClick.Checked = !nodeToClick.Checked;
        }

        private void Expand(string fullPath)
        {
            // Expand is called on the node directly, which raises BeforeExpand again but needs no
            // mouse position.
            System.Windows.Forms.TreeNode nodeToClick = TreeViewUtil.FindTreeNode(Get<System.Windows.Forms.TreeView>().Nodes,fullPath);
            nodeToClick.EnsureVisible();
            nodeToClick.Expand();
        }

        private void Collapse(string fullPath)
        {
            // Mirrors Expand: finds the node by path, makes it visible, then collapses it.
            System.Windows.Forms.TreeNode nodeToClick = TreeViewUtil.FindTreeNode(Get<System.Windows.Forms.TreeView>().Nodes,fullPath);
            nodeToClick.EnsureVisible();
            nodeToClick.Collapse();
        }


        private void NodeMouseDown(string fullPath, string hitInfo, string buttonStr, string clicks)
        {
            // Enum.Parse needs the member name as recorded, such as Label or StateImage, and
            // throws on any other text.
            System.Windows.Forms.TreeViewHitTestLocations location = (System.Windows.Forms.TreeViewHitTestLocations)System.Enum.Parse(typeof(System.Windows.Forms.TreeViewHitTestLocations), hitInfo);
            System.Windows.Forms.MouseButtons button = (System.Windows.Forms.MouseButtons)System.Enum.Parse(typeof(System.Windows.Forms.MouseButtons), buttonStr);
            // The recorded click count picks the click kind: "1" gives a single click, while "2"
            // from a double click gives false.
            bool isSingleClick = int.Parse(clicks) == 1 ? true : false;

            //First, find out treeNode and make it visible
            System.Windows.Forms.TreeNode nodeToClick = TreeViewUtil.FindTreeNode(Get<System.Windows.Forms.TreeView>().Nodes,fullPath);
            // The node must be visible before ComputeClickPoint runs, because a point inside a
            // collapsed or scrolled-away node would not hit it.
            nodeToClick.EnsureVisible();

            //Second, locate the click point
            System.Drawing.Point clickPoint = TreeViewUtil.ComputeClickPoint(nodeToClick, location);

            //Third, DoMouseDown on that point
            System.Windows.Forms.TreeView treeView = Get<System.Windows.Forms.TreeView>();
            // Sends the mouse-down to the TreeView at the computed point, so the control hit-tests
            // the press itself rather than having its state set.
            ControlMouse.MouseDown(treeView, button, isSingleClick, clickPoint.X, clickPoint.Y);
        }

        private void NodeMouseUp(string fullPath, string hitInfo, string buttonStr)
        {
            // Takes no click count, matching the three values written by the mouse-up and
            // node-click handlers.
            System.Windows.Forms.TreeViewHitTestLocations location = (System.Windows.Forms.TreeViewHitTestLocations)System.Enum.Parse(typeof(System.Windows.Forms.TreeViewHitTestLocations), hitInfo);
            System.Windows.Forms.MouseButtons button = (System.Windows.Forms.MouseButtons)System.Enum.Parse(typeof(System.Windows.Forms.MouseButtons), buttonStr);

            //First, find out treeNode and make it visible
            System.Windows.Forms.TreeNode nodeToClick = TreeViewUtil.FindTreeNode(Get<System.Windows.Forms.TreeView>().Nodes,fullPath);
            // As in NodeMouseDown, the node is made visible before its click point is computed.
            nodeToClick.EnsureVisible();

            //Second, locate the click point
            System.Drawing.Point clickPoint = TreeViewUtil.ComputeClickPoint(nodeToClick, location);

            //Third, DoMouseUp on that point
            System.Windows.Forms.TreeView treeView = Get<System.Windows.Forms.TreeView>();
            // Replays only the release at the point computed for the recorded hit location.
            ControlMouse.MouseUp(treeView, button, clickPoint.X, clickPoint.Y);
        }

        private void NodeMouseHover(string fullPath)
        {
            //First, find out treeNode and make it visible
            System.Windows.Forms.TreeNode nodeToHover = TreeViewUtil.FindTreeNode(Get<System.Windows.Forms.TreeView>().Nodes,fullPath);
            // EnsureVisible runs before the hover is raised, so the node is expanded into view and
            // scrolled on screen.
            nodeToHover.EnsureVisible();
            System.Windows.Forms.TreeView treeView = Get<System.Windows.Forms.TreeView>();
            // TreeView.OnNodeMouseHover is protected, so it is called by reflection to raise the
            // NodeMouseHover event for this node without moving the real cursor.
            ReflectionUtil.Invoke(treeView,"OnNodeMouseHover",new System.Windows.Forms.TreeNodeMouseHoverEventArgs(nodeToHover));
        }
        
    }
}
