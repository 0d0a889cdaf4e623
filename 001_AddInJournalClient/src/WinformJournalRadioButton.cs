using System;
using System.Windows.Forms;
using AddInJournalEngine;

namespace AddInJournalClient
{
    /// <summary>
    /// Records radio button selection by reacting to CheckedChanged and replays it by setting
    /// Checked.
    /// </summary>
    class WinformJournalRadioButton : WinformJournalControl
    {
        /// <summary>
        /// Set when a sibling's check was already recorded during this change, so the same
        /// selection is not written twice.
        /// </summary>
        private bool m_isRecorded = false;

        public override void AddEventHandlers()
        {
            // We have replaced Click events with CheckChanged event. Because if we click a checked RadioButton, no 
            // Click events would be fired. But the CheckChanged event would be fired for both the checked and the 
            // OBOSED RadioButtons, we only need the one being checked and record the event. 
            AddEventHandler("CheckedChanged", "OnCheckedChanged");
        }

        void OnCheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // If we only check the currently checked radio button twice, then only the first click will lead
                // to check changing and get recorded so we don't have to worry about record this event twice.
                if (!this.Get<RadioButton>().Checked)
                {
                    Control.ControlCollection radioButtons = this.WinformControl.Parent.Controls;
                    for (int index = 0; index < radioButtons.Count; index++ )
                    {
                        RadioButton radioButton = radioButtons[index] as RadioButton;
                        if (radioButton != null && radioButton.AutoCheck &&
                            radioButton.Checked && radioButton.CanFocus)
                        {
                            Record(radioButton, "Check", true);
                            m_isRecorded = true;

                            WinformJournalRadioButton radioButtonJournl = WinformJournalManager.GetJournalControl(radioButton) as WinformJournalRadioButton;
                            if (radioButtonJournl != null)
                            {
                                radioButtonJournl.m_isRecorded = true;
                            }
                        }
                    }  
                }
                // Only buttons that can take focus are recorded, which filters out hidden or
                // disabled ones.
                if (!m_isRecorded && this.WinformControl.CanFocus)
                {
                    Record("Check", this.Get<RadioButton>().Checked);
                }
                // The flag is reset after each event so it only suppresses the one duplicate.
                m_isRecorded = false;
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        public void OnClick(object sender, EventArgs e)
        {
            if (IsControlFocused(true))
            {
                Record("Click");
            }
        }

        void Check(string check)
        {
            bool isChecked = Boolean.Parse(check);
            this.Get<RadioButton>().Checked = isChecked;
        }

        public void Click()
        {
            this.Get<RadioButton>().PerformClick();
        }
    }
}
