/*
 * Records tab switches as SelectTabPage entries with the page index and caption, and replays them
 * by selecting that index after checking that the caption still matches.
 */
using System;
using System.Windows.Forms;
using AddInJournalEngine;

namespace AddInJournalClient
{
    class WinformJournalTabControl : WinformJournalControl
    {
        public override void AddEventHandlers()
        {
            AddEventHandler("Selecting", "OnTabPageSelecting");
        }

        void OnTabPageSelecting(object sender, TabControlCancelEventArgs e)
        {
            try
            {
                // Only selections made while the control has focus are recorded, and a Selecting
                // event with no target page is skipped.
                if (IsControlFocused(true))
                {
                    if (e.TabPage == null) return;
                    Record("SelectTabPage", e.TabPageIndex, e.TabPage.Text);
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        void SelectTabPage(string index, string tabCaption)
        {
            int tabIndex = int.Parse(index);
            TabPage tabPage = (TabPage)this.Get<TabControl>().GetControl(tabIndex);
            // The caption guards against replaying onto a different page at the same index; on
            // mismatch nothing is selected and a fatal error is written.
            if (tabCaption.Equals(tabPage.Text))
            {
                this.Get<TabControl>().SelectTab(tabIndex);
            } 
            else
            {
                JournalWriter.WriteFatalError("TabPage's index and caption mismatch: [{0}]!=[{1}]", tabPage.Text, tabCaption);
            }
        }
    }
}
