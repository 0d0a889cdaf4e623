/*
 * Journals WinForms check box changes as Check entries that carry the check state, and replays
 * them by parsing the state name back into CheckState.
 */
using System;
using System.Windows.Forms;
namespace AddInJournalClient
{
    class WinformJournalCheckBox : WinformJournalControl
    {
        public override void AddEventHandlers()
        {
            AddEventHandler("CheckedChanged", "OnCheckedChanged");
            AddEventHandler("CheckStateChanged", "OnCheckStateChanged");
        }

        /// <summary>
        /// Set when CheckedChanged records, so the CheckStateChanged raised by the same change
        /// skips its entry and clears the flag. A change that raises only CheckStateChanged, such
        /// as Indeterminate to Checked, still records once.
        /// </summary>
        private bool m_isRecorded = false;
        public void OnCheckedChanged(Object sender, EventArgs e)
        {
            try
            {
                if (IsControlFocused())
                {
                    Record("Check", Get<CheckBox>().CheckState);
                    m_isRecorded = true;
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }
        public void OnCheckStateChanged(Object sender, EventArgs e)
        {
            try
            {
                if (IsControlFocused())
                {
                    if (!m_isRecorded)
                        Record("Check", Get<CheckBox>().CheckState);
                    m_isRecorded = false;
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            } 
        }
        //Format:Check("state")

        private void Check(string checkState)
        {
            // Enum.Parse accepts a member name such as Checked or Indeterminate and throws on any
            // other text.
            CheckState state = (CheckState)Enum.Parse(typeof(CheckState), checkState);
            Get<CheckBox>().CheckState = state;
        }
    }
}
