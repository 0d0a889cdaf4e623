/*
 * Records selection and check changes on a Windows Forms CheckedListBox as SelectItem and
 * CheckItem journal calls. It replays them through the private methods of the same names, which
 * apply an index only after its item text matches the recorded text.
 */
using System;
using System.Windows.Forms;
namespace AddInJournalClient
{
    class WinformJournalCheckedListBox : WinformJournalControl
    {
        /// <summary>
        /// Handlers are bound by method-name strings, so renaming OnSelectedIndexChanged or
        /// OnItemCheck silently stops recording.
        /// </summary>
        public override void AddEventHandlers()
        {
            AddEventHandler("SelectedIndexChanged", "OnSelectedIndexChanged");
            AddEventHandler("ItemCheck", "OnItemCheck");
        }
        //Format:SelectItem("index","text")
        public void OnSelectedIndexChanged(Object sender, EventArgs e)
        {
            try
            {
                // Only changes made while the control is focused are recorded. Exceptions are
                // written as journal comments instead of escaping the UI event.
                if (IsControlFocused())
                {
                    CheckedListBox checkedListBox = Get<CheckedListBox>();
                    Record("SelectItem", checkedListBox.SelectedIndex, checkedListBox.GetItemText(checkedListBox.SelectedItem));
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }

        }
        public void OnItemCheck(Object sender, ItemCheckEventArgs e)
        {
            try
            {
                if (IsControlFocused())
                {
                    CheckedListBox checkedListBox = Get<CheckedListBox>();
                    // ItemCheck is raised before the state changes, so e.NewValue is the state
                    // being applied, and playback sets that same state.
                    Record("CheckItem", e.Index, checkedListBox.GetItemText(checkedListBox.Items[e.Index]), e.NewValue);
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        private void SelectItem(string index, string text)
        {
            // The recorded text guards against a changed item list. For example, index 2 is
            // selected only if item 2 still shows the recorded text; otherwise a fatal error is
            // written.
            int i = Convert.ToInt32(index);
            CheckedListBox checkedListBox = Get<CheckedListBox>();
            string itemText = checkedListBox.GetItemText(checkedListBox.Items[i]);
            if (itemText.Equals(text))
                checkedListBox.SelectedIndex = i;
            else
                JournalWriter.WriteFatalError("Text of selection not match [{0}] != [{1}]", itemText, text);
        }

        private void CheckItem(string index, string text, string state)
        {
            // Enum.Parse accepts the state either as a name, such as Checked, or as its numeric
            // value.
            CheckState newState = (CheckState)Enum.Parse(typeof(CheckState), state);
            int i = int.Parse(index);
            CheckedListBox checkedListBox = Get<CheckedListBox>();
            string itemText = checkedListBox.GetItemText(checkedListBox.Items[i]);
            if (itemText.Equals(text))
                checkedListBox.SetItemCheckState(i, newState);
            else
                JournalWriter.WriteFatalError("Text of Checked Item not match [{0}] != [{1}]", itemText, text);
        }
    }
}
