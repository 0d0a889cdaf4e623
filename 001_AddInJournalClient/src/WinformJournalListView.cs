/*
 * Journals ListView selection and check changes and replays them. AddEventHandlers wires
 * ItemSelectionChanged and ItemCheck, whose handlers record Select and Check while the control is
 * focused. OnSelectedIndexChanged and OnItemChecked record SelectIndex and CheckItem in the same
 * way. Each record name matches a private method below that parses its strings, brings the item
 * into view and sets Selected/Focused or Checked.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace AddInJournalClient
{
    internal class WinformJournalListView : WinformJournalControl
    {
        public override void AddEventHandlers()
        {
            AddEventHandler("ItemSelectionChanged", "OnItemSelectionChanged");
            AddEventHandler("ItemCheck", "OnItemCheck");
        }

        public void OnItemCheck(Object sender, ItemCheckEventArgs e)
        {
            try
            {
                if (IsControlFocused(true))
                {
                    // ItemCheck fires before the check state changes, so both the old and new
                    // values are recorded; Check replays only the new one.
                    Record("Check", e.Index, e.CurrentValue, e.NewValue);
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        public void OnItemSelectionChanged(Object sender, ListViewItemSelectionChangedEventArgs e)
        {
            try
            {
                if (IsControlFocused(true))
                {
                    // Moving the selection from item 2 to item 5 can raise two events, recording
                    // Select 2 False and Select 5 True.
                    Record("Select", e.ItemIndex, e.Item.Text, e.IsSelected);
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        public void OnSelectedIndexChanged(Object sender, EventArgs e)
        {
            try
            {
                if (IsControlFocused(true))
                {
                    // If FocusedItem is null, the exception is caught and journaled as a comment.
                    Record("SelectIndex", Get<ListView>().FocusedItem.Index);                    
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        public void OnItemChecked(Object sender, ItemCheckedEventArgs e)
        {
            try
            {
                if (IsControlFocused(true))
                {
                    Record("CheckItem", e.Item.Index, e.Item.Checked? CheckState.Checked : CheckState.Unchecked );
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        private void SelectIndex(String index)
        {
            Get<ListView>().Items[int.Parse(index)].Selected = true;
            Get<ListView>().Items[int.Parse(index)].Focused = true;
            Get<ListView>().Refresh();
        }

        private void CheckItem(String index, String state)
        {
            // The state is a CheckState name; Indeterminate is replayed as unchecked.
            CheckState cs = (CheckState)Enum.Parse(typeof(CheckState), state);

            int i = int.Parse(index);
            Get<ListView>().Items[i].EnsureVisible();
            Get<ListView>().Items[i].Checked = cs == CheckState.Checked;
        }

        private void Check(String index, String currentValue, String newValue)
        {
            int i = int.Parse(index);
            CheckState cs = (CheckState)Enum.Parse(typeof(CheckState), newValue);
            Get<ListView>().Items[i].EnsureVisible();
            // Any state other than Checked, including Indeterminate, leaves the item unchecked.
            Get<ListView>().Items[i].Checked = cs.Equals(CheckState.Checked)? true : false;
        }

        private void Select(String index, String text, String value)
        {
            int i = int.Parse(index);
            bool val = bool.Parse(value);
            Get<ListView>().Items[i].EnsureVisible();
            // Selected and Focused both follow the recorded flag, so a deselect record also clears
            // focus.
            Get<ListView>().Items[i].Selected = val;
            Get<ListView>().Items[i].Focused = val;
        }
    }
}
