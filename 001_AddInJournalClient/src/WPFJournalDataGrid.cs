/*
 * Records DataGrid selection changes as one SelectItems entry that holds an index and text pair
 * for every selected row. Replays such entries by resolving each pair back to a row.
 * GetSelectedIndex is shared by playback: it trusts the text when exactly one item has it and
 * otherwise falls back to the recorded index. ChangeSelection sets the selected index straight
 * from a single number.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using AddInJournalEngine;

namespace AddInJournalClient
{
    /// <summary>
    /// WPFJournalDataGrid provides event handling for DataGrid
    /// </summary>
    [JournalControl(typeof(DataGrid))]
    public class WPFJournalDataGrid : WPFJournalControl
    {
        public override void AddEventHandlers()
        {
            AddEventHandler(Selector.SelectionChangedEvent, "OnSelectionChanged");
        }
        
        /// <summary>
        /// Example: rows whose ToString gives X, Y, Z with text Y return IndexOf of that row, 1. If
        /// the text matches no row or two rows, the recorded index string is parsed and returned as
        /// is.
        /// </summary>
        protected int GetSelectedIndex(ItemCollection collection, string selectedIndexString, string selectedString)
        {
            object retVal = null;
            int index = -1;

            foreach (object item in collection)
            {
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
                //found.
                index = collection.IndexOf(retVal);
            }
            else
            {
                index = int.Parse(selectedIndexString);
            }
            return index;
        }
        
        public void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsControlFocused(true))
                {
                    if (e.Handled)
                    {
                        //The event is handled. return.
                        return;
                    }
                    DataGrid _comboBox = Get<DataGrid>();
                    // The flat array alternates index and text, so rows 3 and 5 selected give {3,
                    // text of 3, 5, text of 5}. Passing this object[] itself to Record's params
                    // argument spreads it into separate arguments. An empty selection yields an
                    // entry with no arguments.
                    object[] selectedItems = new object[2 * _comboBox.SelectedItems.Count];
                    int j = 0;
                    for (int i = 0; i < _comboBox.SelectedItems.Count; i++)
                    {
                        //NOTE: the selectedIndex is not used when multiselection is in place. 
                        //we keep this value in order to make sure that the journal format is consistent
                        //across single- and multi-selection.
                        int selectedIndex = _comboBox.Items.IndexOf(_comboBox.SelectedItems[i]);
                        //NOTE: should only encode once in Record method.
                        string selectedString = _comboBox.SelectedItems[i].ToString();
                        selectedItems[j++] = selectedIndex;
                        selectedItems[j++] = selectedString;
                    }
                    Record("SelectItems", selectedItems);
                }
            }
            catch (System.Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        public void SelectItems(params string[] items)
        {
            DataGrid comboBox = Get<DataGrid>();
            // In single-selection mode only the first pair is used, and an entry with no arguments
            // clears the selection with -1.
            if (comboBox.SelectionMode == DataGridSelectionMode.Single)
            {
                if (items.Length > 0)
                {
                    int index = GetSelectedIndex(comboBox.Items, items[0], items[1]);
                    comboBox.SelectedIndex = index;
                }
                else //item is not found.
                {
                    comboBox.SelectedIndex = -1;
                }
                return;
            }
            // Multi-selection rebuilds the selection from scratch and adds the row each pair
            // resolves to, so rows selected before playback don't stay selected.
            comboBox.SelectedItems.Clear();
            for (int i = 0; i < items.Length; i += 2)
            {
                int index = GetSelectedIndex(comboBox.Items, items[i], items[i + 1]);
                comboBox.SelectedItems.Add(comboBox.Items[index]);
                if (i >= items.Length - 1)
                    break;
            }
        }
        /// <summary>
        /// No handler in this class records ChangeSelection; it takes a plain index string, e.g.
        /// "4" selects the fifth row.
        /// </summary>
        public void ChangeSelection(string index)
        {
            int selectedIndex = int.Parse(index);
            Get<DataGrid>().SelectedIndex = selectedIndex;
        }
    }

}
