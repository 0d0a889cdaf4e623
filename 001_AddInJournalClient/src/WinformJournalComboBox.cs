/*
 * Records selection changes and typed-text edits on a Windows Forms ComboBox as SelectItem and
 * UpdateText journal calls. It replays them through the private methods of the same names, and a
 * replayed selection is checked against the recorded item text.
 */
using System;
using System.Windows.Forms;
namespace AddInJournalClient
{
    class WinformJournalComboBox : WinformJournalControl
    {
        public override void AddEventHandlers()
        {
            AddEventHandler("SelectedIndexChanged", "OnSelectedIndexChanged");
            AddEventHandler("TextUpdate", "OnTextUpdate");
        }
        private void OnSelectedIndexChanged(Object sender, EventArgs e)
        {
            try
            {
                // Only changes made while the control is focused are recorded, and errors become
                // journal comments.
                if (IsControlFocused())
                {
                    ComboBox comboBox = Get<ComboBox>();
                    // With no selection SelectedIndex is -1, and playback clears the selection for it.
                    Record("SelectItem", comboBox.SelectedIndex, comboBox.Text);
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        #region "For Playback Only"
        private void SelectItem(string index, string text)
        {
            int i = Convert.ToInt32(index);
            ComboBox comboBox = Get<ComboBox>();
            if (i < 0)
            {
                comboBox.SelectedIndex = -1;
                return;
            }
            // A non-negative index is applied only when the display text of the item at that index
            // equals the recorded text. Otherwise the selection is left unchanged and a fatal
            // error is written.
            string itemText = comboBox.GetItemText(comboBox.Items[i]);
            if (itemText.Equals(text))
                comboBox.SelectedIndex = i;
            else
                JournalWriter.WriteFatalError("Text of Selection not match [{0}] != [{1}]", itemText, text);
        }
        #endregion "For Playback Only"

        //Format:UpdateText(\"string\")
        private void OnTextUpdate(Object sender, EventArgs e)
        {
            try
            {
                // TextUpdate is raised for user edits, so the recorded text is what was typed.
                // Playback sets Text directly through UpdateText.
                if (IsControlFocused())
                    Record("UpdateText", ((ComboBox)sender).Text);
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        private void UpdateText(string text)
        {
            Get<ComboBox>().Text = text;
        }
    }
}
