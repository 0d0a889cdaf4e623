/*
 * Records clicks on a WinForms ToolStrip and its nested drop-down menus as journal entries, and
 * replays those entries by finding items by name and clicking them. A click on the strip records a
 * plain "Click" or, for a pressed drop-down item with children, a "ShowDropDown". Recording
 * "ShowDropDown" also subscribes to the whole drop-down tree, so clicks inside any open menu are
 * recorded as "ClickAlong" with a backslash-separated name path. Those listeners stay attached
 * until the top-level drop-down closes. On replay, Click and ShowDropDown look only at the strip's
 * direct items, while ClickAlong walks the recorded path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AddInJournalEngine;

namespace AddInJournalClient
{
    /// <summary>
    /// Classes needed to record:
    /// ToolStrip      ToolStripButton    ToolStripLabel    ToolStripSeparator    ToolStripSplitButton    ToolStripDropDownButton    ToolStripMenuItem
    /// </summary>
    class WinformJournalToolStrip : WinformJournalControl
    {
        #region Event installation
        public override void AddEventHandlers()
        {
            AddEventHandler("MouseClick", "OnMouseClick");
        }

        void OnMouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                ToolStrip toolstrip = (ToolStrip) sender;
                ToolStripItem item = toolstrip.GetItemAt(e.Location);
                if (item != null)
                {
                    Type type = item.GetType();
                    // Cases match the exact runtime type name, so item types not listed here,
                    // derived classes included, record nothing.
                    switch (type.Name)
                    {
                        case "ToolStripLabel":
                        case "ToolStripButton":
                        case "ToolStripSeparator":
                            Record("Click", item.Name);
                            break;
                        case "ToolStripDropDownButton":
                        case "ToolStripSplitButton":
                        case "ToolStripMenuItem":
                            ProcessDropDown(item);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        protected void ProcessDropDown(ToolStripItem item)
        {
            // A pressed item whose drop-down is empty is journaled as a plain click, since there
            // is no menu to follow.
            if (item.Pressed)
            {
                // console application can get ToolStripItem cast to ToolStripDropDownItem
                ToolStripDropDownItem dropDownItem = item as ToolStripDropDownItem;
                ToolStripDropDown toolStripDropDown = dropDownItem.DropDown;
                if (toolStripDropDown.Items.Count == 0)
                {
                    Record("Click", item.Name);
                }
                else
                {
                    Record("ShowDropDown", dropDownItem.Name);
                    StartDropDownListener(dropDownItem);
                }
            }
            else
            {
                Record("Click", item.Name);
            }
        }

        /// <summary>
        /// Subscribes to every nested drop-down item depth-first, so a click at any depth reaches
        /// dropDown_MouseClick without waiting for submenus to open. StopDropDownListener must walk
        /// the same tree to undo each subscription.
        /// </summary>
        private void StartDropDownListener(ToolStripDropDownItem parent)
        {
            parent.DropDownClosed += dropDownItem_DropDownClosed;

            foreach (ToolStripItem item in parent.DropDown.Items)
            {
                ToolStripDropDownItem dropDownItem = item as ToolStripDropDownItem;
                if (dropDownItem != null)
                {
                    StartDropDownListener(dropDownItem);
                }
            }
            parent.DropDown.MouseClick += dropDown_MouseClick;
        }

        protected virtual void dropDownItem_DropDownClosed(object sender, EventArgs e)
        {
            ToolStripDropDownItem parentItem = sender as ToolStripDropDownItem;
            ToolStripDropDown ownerDropDown = parentItem.Owner as ToolStripDropDown;
            // A nested submenu is owned by a drop-down that has an OwnerItem, so closing it
            // returns early. Only the closing of the top-level item detaches the whole tree,
            // keeping listeners alive while the parent menu is still open.
            if (ownerDropDown != null && ownerDropDown.OwnerItem != null)
            {
                return;
            }
            StopDropDownListener(parentItem);
        }

        private void StopDropDownListener(ToolStripDropDownItem parent)
        {
            parent.DropDownClosed -= dropDownItem_DropDownClosed;
            foreach (ToolStripItem item in parent.DropDown.Items)
            {
                ToolStripDropDownItem dropDownItem = item as ToolStripDropDownItem;
                if (dropDownItem != null)
                {
                    StopDropDownListener(dropDownItem);
                }
            }
            parent.DropDown.MouseClick -= dropDown_MouseClick;
        }

        /// <summary>
        /// Subscribes one level at a time: each submenu with items gets this handler, so it records
        /// its own "ShowDropDown" and hooks its children only when it actually opens.
        /// </summary>
        void dropDownItem_DropDownOpened(object sender, EventArgs e)
        {
            ToolStripDropDownItem parentItem = sender as ToolStripDropDownItem;
            Record("ShowDropDown", parentItem.Name);
            parentItem.DropDownClosed += new EventHandler(dropDownItem_DropDownClosed);
            ToolStripDropDown toolStripDropDown = parentItem.DropDown;
            toolStripDropDown.MouseClick += dropDown_MouseClick;
            foreach (ToolStripItem item in toolStripDropDown.Items)
            {
                ToolStripDropDownItem childItem = item as ToolStripDropDownItem;
                if (childItem != null && childItem.DropDown.Items.Count != 0)
                {
                    childItem.DropDownOpened += new EventHandler(dropDownItem_DropDownOpened);
                }
            }
        }

        protected void dropDown_MouseClick(object sender, MouseEventArgs e)
        {
            ToolStripDropDown dropDown = sender as ToolStripDropDown;
            ToolStripItem itemClicked = dropDown.GetItemAt(e.Location);
            if (itemClicked != null)
            {
                Record("ClickAlong", GetItemPath(itemClicked));
            }
        }

        /// <summary>
        /// Walks up through the owning drop-downs and stops when the owner is the ToolStrip itself,
        /// which is not a ToolStripDropDown. For example, "Open" under "Recent" under "File" yields
        /// "File\Recent\Open".
        /// </summary>
        public string GetItemPath(ToolStripItem item)
        {
            string path = item.Name;
            ToolStripDropDown parentMenu = item.Owner as ToolStripDropDown;
            while (parentMenu != null && parentMenu.OwnerItem != null)
            {
                path = parentMenu.OwnerItem.Name + '\\' + path;
                parentMenu = parentMenu.OwnerItem.Owner as ToolStripDropDown;
            }
            return path;
        }
        #endregion

        #region ToolStrip Model
        protected void Click(string controlName)
        {
            try {
                // Only the strip's direct items are searched, so an item inside a drop-down is not
                // found here. Both a missing item and a thrown exception are reported as fatal
                // errors.
                ToolStripItem item = FindToolStripItemByName(this.Get<ToolStrip>(), controlName);
                if (item == null)
                {
                    JournalWriter.WriteFatalError("Cannot find" + controlName);
                }
                else
                {
                    item.PerformClick();
                }
            }
            catch (Exception e)
            {
                JournalWriter.WriteFatalError(e.Message);
            }
        }

        protected void ShowDropDown(string controlName)
        {
            ToolStripItem item = FindToolStripItemByName(this.Get<ToolStrip>(), controlName);
            ((ToolStripDropDownItem)item).ShowDropDown();
        }

        protected void ClickAlong(string path)
        {
            path = JournalParser.Decode(path);
            ToolStrip toolStrip = this.WinformControl as ToolStrip;
            List<ToolStripItem> items = GetItemsByPath(toolStrip, path);

            // We want to trigger the click event, so we have to make sure the ancestors show its drop down menu.
            for (int i = 1; i < items.Count - 1; i++)
            {
                ToolStripItem item = items[i];
                if (item is ToolStripDropDownItem)
                {
                    ((ToolStripDropDownItem)item).ShowDropDown();
                }
            }
            ToolStripItem theLeaf = items[items.Count - 1];
            theLeaf.PerformClick();
        }

        public static List<ToolStripItem> GetItemsByPath(ToolStrip toolStrip, string namePath)
        {
            List<ToolStripItem> items = new List<ToolStripItem>();
            IList<string> parts = JournalParser.SplitWith(namePath, '\\');
            ToolStrip containder = toolStrip;
            // Each name is searched in the current container, and the search then descends into
            // that item's DropDown. Every item on the path, the leaf included, is therefore cast
            // to ToolStripDropDownItem. A name that is not found makes the cast yield null, and
            // reading DropDown then throws.
            foreach (string part in parts)
            {
                ToolStripItem item = FindToolStripItemByName(containder, part);
                items.Add(item);
                containder = ((ToolStripDropDownItem)item).DropDown;
            }
            return items;
        }

        private static ToolStripItem FindToolStripItemByName(ToolStrip container, string itemName)
        {
            foreach (ToolStripItem item in container.Items)
            {
                // The match is case-sensitive and covers direct children only. The first item with
                // that name wins, and null is returned when none matches.
                if (item.Name.Equals(itemName))
                {
                    return item;
                }
            }
            return null;
        }
        #endregion
    }
}
