/*
 * Records a ToggleButton being checked or unchecked as Check or Uncheck, and reapplies those
 * states by setting IsChecked. Both handlers record only when IsControlFocused(false) holds.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace AddInJournalClient
{
    [JournalControlAttribute(typeof(ToggleButton))]
    public class WPFJournalToggleButton: WPFJournalControl
    {

        /***********************************************************************************************************/

        public override void AddEventHandlers()
        {
            // Each string names the handler method on this class that receives the event.
            AddEventHandler(ToggleButton.CheckedEvent, "OnChecked");
            AddEventHandler(ToggleButton.UncheckedEvent, "OnUnchecked");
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

        public void OnUnchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsControlFocused(false))
                {
                    Record("Uncheck");
                }
            }
            catch (Exception e1)
            {
                JournalWriter.WriteComment(e1.ToString());
            }

        }

        public void Check()
        {
            ToggleButton tb = Get<ToggleButton>();
            // Setting IsChecked to true raises Checked, so OnChecked also runs when the state is
            // applied here.
            tb.IsChecked = true;
        }

        public void Uncheck()
        {
            ToggleButton tb = Get<ToggleButton>();
            // Setting IsChecked to false raises Unchecked, so OnUnchecked also runs when the state
            // is applied here.
            tb.IsChecked = false;
        }
    }
}
