/*
 * Records a RadioButton being checked as Check, and reapplies it by setting IsChecked to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AddInJournalClient
{
    [JournalControlAttribute(typeof(RadioButton))]
    class WPFJournalRadioButton: WPFJournalControl
    {

        /***********************************************************************************************************/

        public override void AddEventHandlers()
        {
            // Only Checked is subscribed. Another button in the same group becomes unchecked as a
            // side effect of this one being checked.
            AddEventHandler(RadioButton.CheckedEvent, "OnChecked");
        }

        public void OnChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsControlFocused(false))
                {
                    Record("Check");
                }
            }
            catch (Exception e1)
            {
                JournalWriter.WriteComment(e1.ToString());
            }

        }

        /// <summary>
        /// Setting IsChecked to true raises Checked again and unchecks the other buttons in the
        /// group.
        /// </summary>
        public void Check()
        {
            RadioButton rb = Get<RadioButton>();
            rb.IsChecked = true;
        }
    }
}
