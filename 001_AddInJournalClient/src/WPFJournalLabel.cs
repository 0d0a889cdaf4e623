/*
 * Records double clicks on a Label and reapplies them by raising a synthetic double-click event on
 * the same label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AddInJournalClient
{
    [JournalControlAttribute(typeof(Label))]
    class WPFJournalLabel: WPFJournalControl
    {

        /***********************************************************************************************************/

        public override void AddEventHandlers()
        {
            AddEventHandler(Label.MouseDoubleClickEvent, "OnDoubleClick");
        }

        public void OnDoubleClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike most handlers here, this one records every double click without calling
                // IsControlFocused.
                Record("DoubleClick");
            }
            catch (Exception e1)
            {
                JournalWriter.WriteComment(e1.ToString());
            }

        }

        public void DoubleClick()
        {
            Label a = Get<Label>();
            // The event args use the primary mouse device, a timestamp of 0 and the left button.
            // Raising them as MouseDoubleClickEvent on the label runs whatever handlers that
            // routed event has on the label and its ancestors.
            MouseButtonEventArgs evArgs = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left);
            evArgs.RoutedEvent = Label.MouseDoubleClickEvent;
            a.RaiseEvent(evArgs);
        }
    }
}
