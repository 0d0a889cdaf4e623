/*
 * Records ComboBox selection changes as Select entries holding the selected index and value.
 * Replays them by choosing the item whose text matches when that text is unique, and falling back
 * to the recorded index otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AddInJournalEngine;
using ThisAssembly = AddInJournalClient.AssemblyInfo;

namespace AddInJournalClient
{
    /// <summary>
    /// WPFJournalComboBox provides event handling for ComboBox
    /// </summary>
    [JournalControl(typeof(ComboBox))]
    internal class WPFJournalComboBox : WPFJournalControl
    {
        public override void AddEventHandlers()
        {
            AddEventHandler(Selector.SelectionChangedEvent, "OnSelectionChanged");
        }

        public void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                //if focus control.
                if (IsControlFocused(false))
                {
                    // Both index and value are written so that playback can choose by position
                    // when the text alone is ambiguous.
                    Record("Select", Get<ComboBox>().SelectedIndex, Get<ComboBox>().SelectedValue);
                }
            }
            catch (System.Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        public void Select(string selectedIndex, string selectedString)
        {
            object retVal = null;
            ComboBox comboBox = Get<ComboBox>();
            //look for duplicated strings.
            foreach (object item in comboBox.Items)
            {
                // Looks for exactly one item whose ToString equals the recorded text; a second
                // match clears retVal and stops the search. Example: items A, B, A with text A
                // give two matches, so the recorded index, say 2, is used instead.
                if (selectedString == item.ToString())
                {
                    if (retVal == null)
                    {
                        retVal = item;
                    }
                    else
                    {
                        //found twice times or more. then go another way.
                        retVal = null;
                        break;
                    }
                }
            }

            if (retVal != null)
            {
                //found. select it.
                comboBox.SelectedItem = retVal;
            }
            else
            {
                // int.Parse throws on a non-numeric index, and the exception is left to the
                // caller.
                int index = int.Parse(selectedIndex);
                comboBox.SelectedIndex = index;
            }
        } 
    }
}
