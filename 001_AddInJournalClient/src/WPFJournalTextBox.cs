using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace AddInJournalClient
{
    /// <summary>
    /// Journals text edits once per focus loss instead of per keystroke. The latest text typed
    /// while focused is cached and written when focus leaves.
    /// </summary>
    [JournalControlAttribute(typeof(TextBox))]
    public class WPFJournalTextBox : WPFJournalControl
    {
        protected string m_cachedText;

        /***********************************************************************************************************/

        public override void AddEventHandlers()
        {
            AddEventHandler(TextBox.TextChangedEvent, "OnTextChanged");
            AddEventHandler(TextBox.LostKeyboardFocusEvent, "OnLostFocus");
        }

        public void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsControlFocused(false))
                {
                    m_cachedText = Get<TextBox>().Text;
                }
            }
            catch (Exception e1)
            {
                JournalWriter.WriteComment(e1.ToString());
            }
        }

        /// <summary>
        /// Holds the last text that was recorded, so leaving focus again with the same text writes
        /// no duplicate entry.
        /// </summary>
        protected string m_preText = null;
        public void OnLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                //se ho modificato il text è diverso da quello del gotfocus entro in questo blocco
                //e se il text è diverso da quello dell'evento alla perdita del focus precedente
                // ad evitare di instanziare un secondo evento qualora ci spostiamo all'interno dello stesso
                // textbox	
                if (m_cachedText != null && !m_cachedText.Equals(m_preText))
                {
                    Record("ChangeText", m_cachedText);
                    m_preText = m_cachedText;
                    // Clearing the cache means that a focus loss with no new typing records
                    // nothing.
                    m_cachedText = null;
                }
            }
            catch (Exception e1)
            {
                JournalWriter.WriteComment(e1.ToString());
            }
        }

        public void ChangeText(string value)
        {
            TextBox mtextbox = Get<TextBox>();
            mtextbox.Text = value;
        }

        /// <summary>
        /// Overload with no argument, so that an entry recorded with no value replays as an empty
        /// text.
        /// </summary>
        public void ChangeText()
        {
            ChangeText(string.Empty);
        }

        /***********************************************************************************************************/
    }
}
