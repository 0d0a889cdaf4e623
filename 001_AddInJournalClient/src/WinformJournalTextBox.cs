/*
 * Records typing as one SetText entry per editing session rather than one per keystroke. Text
 * changes made while the control is focused are cached, and the cached text is written and cleared
 * when focus is lost. TextChanged and SetText both replay by assigning the text.
 */
using System;
using AddInJournalEngine;

namespace AddInJournalClient
{
    class WinformJournalTextBox : WinformJournalControl
    {
        private string m_cachedText = null;

        public override void AddEventHandlers()
        {
            AddEventHandler("TextChanged", "OnTextChanged");
            AddEventHandler("LostFocus", "OnLostFocus");
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.IsControlFocused(true))
                {
                    // Text set while the control is not focused is never cached, so it produces no
                    // entry.
                    m_cachedText = this.Get<System.Windows.Forms.TextBox>().Text;
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        private void OnLostFocus(object sender, EventArgs e)
        {
            try
            {
                // For password boxes only the length is kept: "abc" is recorded as "***".
                if (m_cachedText != null && this.Get<System.Windows.Forms.TextBox>().PasswordChar != '\0')
                {
                    // Store cached password by storing same number of '*' character
                    m_cachedText = new string('*', m_cachedText.Length);
                }
                if (m_cachedText != null)
                {
                    // Record the cached text to journal
                    Record("SetText", m_cachedText);
                    // Clearing the cache means a later focus loss with no focused edits records
                    // nothing.
                    m_cachedText = null;
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        void TextChanged(string text)
        {
            this.Get<System.Windows.Forms.TextBox>().Text = text;
        }

        void SetText(string text)
        {
            this.Get<System.Windows.Forms.TextBox>().Text = text;
        }
    }
}
