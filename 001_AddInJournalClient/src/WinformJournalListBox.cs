/*
 * Journals list box selections and replays them. While the control is focused, each
 * SelectedIndexChanged records SelectItems with an index and text pair for every selected item.
 * SelectItems clears the selection and selects each recorded index again.
 */
using System;
using System.Windows.Forms;

namespace AddInJournalClient
{
    internal class WinformJournalListBox : WinformJournalControl
    {
        public override void AddEventHandlers()
        {
            AddEventHandler("SelectedIndexChanged", "OnSelectedIndexChanged");
        }

        private void OnSelectedIndexChanged(Object sender, EventArgs e)
        {
            try 
            {
                if (IsControlFocused(true))
                {
                    ListBox ctrl = Get<ListBox>();
                    // The array holds alternating index and text values, so selecting items 1 and
                    // 4 gives [1, "b", 4, "e"]. An empty selection records SelectItems with no
                    // arguments.
                    object[] args = new object[2 * ctrl.SelectedIndices.Count];
                    int j = 0;
                    for (int i = 0; i < ctrl.SelectedIndices.Count; ++i)
                    {
                        int index = ctrl.SelectedIndices[i];
                        String text = ctrl.GetItemText(ctrl.Items[index]);
                        args[j++] = index;
                        args[j++] = text;
                    }
                    Record("SelectItems", args);
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        private void SelectItems(params String[] items)
        {
            Get<ListBox>().SelectedItems.Clear();
            // Steps by two so that even positions hold indices and odd positions hold texts;
            // selection is restored from the index alone.
            for (int i = 0; i < items.Length; i += 2)
            {
                int index = Convert.ToInt32(items[i]);
                String text = items[i+1];
                ListBox listBox = Get<ListBox>();
                Get<ListBox>().SetSelected(index, true);
            }
        }
    }
}
