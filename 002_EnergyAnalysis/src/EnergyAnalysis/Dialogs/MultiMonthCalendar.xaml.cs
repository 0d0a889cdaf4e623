/*
 * Records a MultiMonthCalendar's range selections in the journal and replays them. On mouse-up,
 * the control's pending selection is recorded as two day-of-year numbers, and a later Select call
 * turns those numbers back into dates and applies them. Exceptions in either path are posted as a
 * debug warning instead of being thrown.
 */
using AddInJournalClient;
using Autodesk.Revit.ApplicationServices;
using System;
using System.Linq;
using System.Windows.Input;

namespace EnergyAnalysis.Dialogs
{
    [JournalControl(typeof(MultiMonthCalendar))]
    public class WPFMultiMonthCalendar : WPFJournalControl
    {
        public override void AddEventHandlers()
        {
            AddEventHandler(System.Windows.UIElement.MouseUpEvent, "OnMouseUpEvent");
        }

        public void OnMouseUpEvent(object sender, MouseEventArgs e)
        {
            try
            {
                MultiMonthCalendar monthControl = (MultiMonthCalendar)sender;
                if (monthControl.lastSelect.HasValue)
                {
                    Record("Select", new object[] { monthControl.lastSelect.Value.Item1.DayOfYear, monthControl.lastSelect.Value.Item2.DayOfYear });
                    // The selection is cleared after recording, so a mouse-up without a new
                    // selection writes nothing.
                    monthControl.lastSelect = null;
                }
            }
            catch (Exception ex)
            {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Unexpected error :" + ex.Source + "\n" + ex.StackTrace, "Jane Doe", "2023/11/13");
            }
        }

        public void Select(string startDayOfYear, string endDayOfYear)
        {
            try
            {
                // Day numbers count from the fixed year start, so 1 and 32 become 1 January and 1
                // February.
                DateTime yearStart = new DateTime(2023, 1, 1);
                this.Get<MultiMonthCalendar>().Select(yearStart.AddDays(int.Parse(startDayOfYear) - 1), yearStart.AddDays(int.Parse(endDayOfYear) - 1));

            }
            catch (Exception ex)
            {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Unexpected error :" + ex.Source + "\n" + ex.StackTrace, "Jane Doe", "2023/11/13");
            }
        }
    }

}
