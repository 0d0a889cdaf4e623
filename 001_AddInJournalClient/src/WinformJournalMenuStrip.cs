using System;
using System.Windows.Forms;

namespace AddInJournalClient
{
    /// <summary>
    /// Menu clicks cannot be caught up front because items are created on demand, so the
    /// highlighted item is discovered from repaint rectangles and a Click handler is attached just
    /// in time.
    /// </summary>
    internal class WinformJournalMenuStrip : WinformJournalToolStrip
    {
        /// <summary>
        /// There is maintained the info about the highlighted item.
        /// For MenuStrip the highlighted item will be the highest level menu item 
        /// (i.e. drop-down item) or the lowest-level menu item.
        /// </summary>
        private ToolStripItem m_activeItem;

        public override void AddEventHandlers()
        {
            // the registration
            AddEventHandler("Invalidated", "OnInvalidated");
        }

        //
        //This handler is called when ToolStrip needs to redraw 
        //The handler maintain the information about highlighting
        private void OnInvalidated(Object sender, InvalidateEventArgs arg)
        {
            try
            {
                // get the invalidated rectangle
                int x = arg.InvalidRect.Left + arg.InvalidRect.Width / 2;
                int y = arg.InvalidRect.Top + arg.InvalidRect.Height / 2;

                // cast sender to MenuStrip
                MenuStrip menu = (MenuStrip)sender;

                // get the item, which is highlighted
                ToolStripItem Item = menu.GetItemAt(x, y);

                if (Item == null || m_activeItem == Item)
                    return;

                // the drop-down item
                ToolStripDropDownItem DropDownItem = Item as ToolStripDropDownItem;

                // Cond1: the menu item has the child menu items and it is the highest menu level
                // In this case we need to process the Drop Down submenu
                if (DropDownItem != null && DropDownItem.DropDown.Items.Count > 0 && DropDownItem.Pressed)
                {
                    m_activeItem = Item;
                    ProcessDropDown(Item);
                    return;
                }

                // Cond2: the menu item has no child menu items and it is the lowest menu level
                // In this case we need to process this command
                if (DropDownItem == null || DropDownItem.DropDown.Items.Count == 0)
                {
                    m_activeItem = Item;
                    Item.Click -= new EventHandler(Item_Click);
                    WinformEventInstaller wei = new WinformEventInstaller(Item);
                    wei.AddEventHandler("Click", this, "Item_Click");
                    return;
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        //
        // Callback activated when the menu item is clicked. 
        // 
        private void Item_Click(object sender, EventArgs e)
        {
            // The active item is cleared so the next highlight of the same item attaches a new
            // handler.
            m_activeItem = null;

            // reset the handler
            ToolStripItem menuItem = (ToolStripItem)sender;
            // The handler is detached after a single click to balance the one attached when the
            // item was highlighted; otherwise later clicks would be recorded more than once.
            menuItem.Click -= new EventHandler(Item_Click);

            Record("Click", menuItem.Name); 
        }

        /// <summary>
        /// Handle the closing of the drop-down menu - no active item anymore
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void dropDownItem_DropDownClosed(object sender, EventArgs e)
        {
            base.dropDownItem_DropDownClosed(sender, e);

            // if the dropped item was the top level
            if (m_activeItem != null && m_activeItem.Equals(sender))
            {
                m_activeItem = null;
            }
        }
    }
}
