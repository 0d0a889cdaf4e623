/*
 * Records a WPF CheckBox's state changes and clicks as journal entries and replays each entry with
 * a method of the same name. The Checked, Unchecked and Indeterminate handlers write an entry only
 * when IsControlFocused(false) holds, while Click is written every time. Playback sets IsChecked
 * directly for the state entries and raises the click event for Click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using AddInJournalEngine;

namespace AddInJournalClient
{  
    /// <summary>
    /// WPFJournalCheckBox provides event handling for CheckBox
    /// </summary>
    [JournalControl(typeof(CheckBox))]
    internal class WPFJournalCheckBox : WPFJournalControl
    {
        public override void AddEventHandlers()
        {
            AddEventHandler(ToggleButton.CheckedEvent, "OnChecked");       
            AddEventHandler(ToggleButton.UncheckedEvent, "OnUnchecked");
            // A WPF ToggleButton changes its state before raising Click, so one mouse click on a
            // focused box can produce a state entry followed by a Click entry.
            AddEventHandler(ToggleButton.ClickEvent, "OnClick");
            AddEventHandler(ToggleButton.IndeterminateEvent, "OnIndeterminate");       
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
            catch (System.Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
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
            catch (System.Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }
        public void OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Record("Click");
            }
            catch (System.Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }
        public void OnIndeterminate(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsControlFocused(false))
                {
                    Record("Indeterminate");
                }
            }
            catch (System.Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }
        
        public void Check()
        {
            CheckBox _checkBox = Get<CheckBox>();
            _checkBox.IsChecked = true;
        }

        public void Uncheck()
        { 
            CheckBox _checkBox = Get<CheckBox>();
            _checkBox.IsChecked = false;
        }

        /// <summary>
        /// Raising the routed event only runs Click handlers and does not toggle IsChecked; the
        /// state comes back through the separate Check, Uncheck or Indeterminate entries.
        /// </summary>
        public void Click()
        {
            CheckBox _checkBox = Get<CheckBox>();
            RoutedEventArgs args = new RoutedEventArgs();
            args.RoutedEvent = Button.ClickEvent;
            _checkBox.RaiseEvent(args);
        }

        public void Indeterminate()
        {
            CheckBox _checkBox = Get<CheckBox>();
            // A null IsChecked puts the box into its third, indeterminate state, which is what
            // OnIndeterminate records.
            _checkBox.IsChecked = null;
        }
    }

}
