/*
 * Records clicks on a MenuItem as Click, and reapplies them by raising the routed Click event on
 * the same item.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AddInJournalClient
{
    [JournalControlAttribute(typeof(MenuItem))]
    public class WPFJournalMenuItem : WPFJournalControl
    {
        /***********************************************************************************************************/

        public override void AddEventHandlers()
        {
            AddEventHandler(MenuItem.ClickEvent, "OnClick");
        }

        public void OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Every click is recorded, without the IsControlFocused check that other handlers
                // use.
                Record("Click");
            }
            catch (Exception e1)
            {
                JournalWriter.WriteComment(e1.ToString());
            }

        }

        public void Click()
        {
            MenuItem mi = Get<MenuItem>();

            // Only the routed event is raised here, on this item. Handlers for MenuItem.ClickEvent
            // on the item and its ancestors run.
            RoutedEventArgs ee = new RoutedEventArgs();
            ee.RoutedEvent = MenuItem.ClickEvent;
            mi.RaiseEvent(ee);

        }
    }
}
