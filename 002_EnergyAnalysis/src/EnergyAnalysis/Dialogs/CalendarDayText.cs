/*
 * A TextBlock cell for one calendar day that shows the day-of-month number and holds the day's
 * assigned schedule and an optional proposed one. Setting or clearing the proposed schedule
 * switches the background between a lightened proposed color and the assigned schedule's brush.
 */
using EnergyAnalysis;
using EnergyAnalysis.Dialogs;
using static EnergyAnalysis.Dialogs.RevitTransferObjects;
using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace EnergyAnalysis.Dialogs
{
    public class CalendarDayText : TextBlock
    {
        public DateTime date;
        public DaySchedule Schedule;
        private DaySchedule proposedSchedule;

        public CalendarDayText(DateTime date, DaySchedule Schedule)
        {
            this.date = date;
            this.Schedule = Schedule;
            Foreground = Brushes.Black;
            TextAlignment = System.Windows.TextAlignment.Center;
            // The name uses the day of the year, so 1 February becomes day32.
            Name = "day" + date.DayOfYear;
            Text = date.Day.ToString();
        }

        public DaySchedule ProposedSchedule
        {
            get { return proposedSchedule; }
            set
            {
                proposedSchedule = value;
                if (proposedSchedule == null) Background = Schedule.BrushColor;
                else Background = new SolidColorBrush(Util.Lighten(proposedSchedule.Color));
            }
        }
    }

}
