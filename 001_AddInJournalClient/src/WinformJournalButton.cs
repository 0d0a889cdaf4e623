/*
 * Journals WinForms button clicks: OnClick writes a Click entry only while the control has focus,
 * and Click replays it through PerformClick.
 */
using System;
using System.Windows.Forms;
                             
namespace AddInJournalClient
{
    class WinformJournalButton : WinformJournalControl
    {
        public override void AddEventHandlers()
        {
            AddEventHandler("Click", "OnClick");
        }

        public void OnClick(Object sender, EventArgs e)
        {
            try
            {
                if (IsControlFocused())
                    Record("Click");
            }
            catch (Exception ex)
            {
                // Recording failures become journal comments instead of being thrown into the
                // click event.
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        public void Click()
        {
            Get<Button>().PerformClick();
        }
    }
}
