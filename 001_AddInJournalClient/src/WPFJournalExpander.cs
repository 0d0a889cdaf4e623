/*
 * Records the opening and closing of an Expander as Expand and Collapse, and reapplies them
 * through the methods of those names. Both handlers record only when IsControlFocused(true) holds.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AddInJournalClient
{
    [JournalControlAttribute(typeof(Expander))]
    public class WPFJournalExpander : WPFJournalControl
    {
        /***********************************************************************************************************/

        public override void AddEventHandlers()
        {
            // Each string names the handler method on this class that receives the event.
            AddEventHandler(Expander.ExpandedEvent, "OnExpanded");
            AddEventHandler(Expander.CollapsedEvent, "OnCollapsed");
        }

        public void OnExpanded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsControlFocused(true))
                {
                    Record("Expand");
                }
            }
            catch (Exception e1)
            {
                JournalWriter.WriteComment(e1.ToString());
            }

        }
        public void OnCollapsed(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsControlFocused(true))
                {
                    Record("Collapse");
                }
            }
            catch (Exception e1)
            {
                JournalWriter.WriteComment(e1.ToString());
            }
        }

        /// <summary>
        /// Setting IsExpanded makes the Expander raise its Expanded or Collapsed event. OnExpanded
        /// and OnCollapsed therefore also run here, and they record only if IsControlFocused(true)
        /// holds.
        /// </summary>
        public void Expand()
        {
            Get<Expander>().IsExpanded = true;
        }

        public void Collapse() 
        {
            Get<Expander>().IsExpanded = false;
        }
    }
}
