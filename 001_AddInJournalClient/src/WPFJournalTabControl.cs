/*
 * Records tab changes on a TabControl as Select with the new index and value, and reapplies them
 * by setting SelectedIndex. Only changes whose OriginalSource is the TabControl itself, and that
 * pass IsControlFocused(true), are recorded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AddInJournalClient
{
    [JournalControlAttribute(typeof(TabControl))]
    class WPFJournalTabControl: WPFJournalControl
    {
        /***********************************************************************************************************/

        public override void AddEventHandlers()
        {
            AddEventHandler(TabControl.SelectionChangedEvent, "OnSelectionChanged");
        }

        public void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                TabControl tabControl = Get<TabControl>();
                //tabcontrol evento ricorsivo overio se true è associato al tabcontrol altrimenti alla tabpage
                if (e.OriginalSource == tabControl && IsControlFocused(true))
                {
                    // Both the index and SelectedValue are recorded. Select below receives both
                    // but uses only the index.
                    Record("Select", tabControl.SelectedIndex, tabControl.SelectedValue);
                }
            }
            catch (Exception e1)
            {
                JournalWriter.WriteComment(e1.ToString());
            }
        }
        /// <summary>
        /// selectedString is not used. int.Parse throws FormatException on non-numeric text.
        /// </summary>
        public void Select(string selectedIndex, string selectedString)
        {
            int selIndex = int.Parse(selectedIndex);
            TabControl tabControl = Get<TabControl>();
            tabControl.SelectedIndex = selIndex;
        }
    }
}
