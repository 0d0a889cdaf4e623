/*
 * Shows one fixed year as a grid of day cells in three side-by-side blocks of four months each,
 * each block with a weekday header and rotated month labels, and lets the user drag across days to
 * stamp a day schedule onto them. The constructor builds the whole grid once. SetYear then loads
 * each day's schedule from a year schedule, and it must run before any hover or selection, because
 * Select writes through it and hover text reads each cell's schedule. GetPos is the one mapping
 * from a date to both its grid cell and its year-wide weekday/week coordinates, and both layout
 * and selection use it. A press records the start day, dragging with the button held previews the
 * rectangle, and release writes the schedule and raises ScheduleApplied.
 */
using EnergyAnalysis.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace EnergyAnalysis.Dialogs
{
    public partial class MultiMonthCalendar : UserControl
    {
        /// <summary>
        /// Read from the current culture once per instance; every weekday column and week row in
        /// the grid is counted from this day.
        /// </summary>
        private readonly DayOfWeek FIRST_DAY_OF_WEEK = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
        /// <summary>
        /// Maps a weekday to a column 0–6 with FIRST_DAY_OF_WEEK at 0. E.g. with Monday first,
        /// delta is 6, so Monday gives (1+6)%7 = 0 and Sunday gives (0+6)%7 = 6.
        /// </summary>
        private int LogicalColumnOfDayOfWeek(DayOfWeek dayOfWeek)
        {
            var delta = (FIRST_DAY_OF_WEEK == DayOfWeek.Sunday) ? 0 : 7 - (int)FIRST_DAY_OF_WEEK;
            return ((int)dayOfWeek + delta) % 7;
        }
        public const int YEAR = 2023;
        /// <summary>
        /// Payload of ScheduleApplied. Start is the press day and End the release day as clicked,
        /// not sorted, so Start may be later than End.
        /// </summary>
        public class ScheduleAppliedArgs : EventArgs
        {
            public readonly DateTime Start, End;
            public ScheduleAppliedArgs(DateTime Start, DateTime End)
            {
                this.Start = Start;
                this.End = End;
            }
        }
        private const int MONTH_COLUMNS = 3;
        private const int MONTH_LABLE_WIDTH = 1;
        private const int WEEK_LABLE_HIGHT = 1;
        private const int DAYS_IN_WEEK = 7;
        /// <summary>
        /// Grid columns per month block: one for the rotated month label plus seven weekday
        /// columns, so the grid has 3 × 8 = 24 columns.
        /// </summary>
        private const int MONTH_COLUMN_WIDTH = 8;
        /// <summary>
        /// Z-index given to border lines so they draw over the day cells.
        /// </summary>
        private const int IN_FRONT_Z = 1000;

        /// <summary>
        /// Entry i+1 is the exclusive end of block i, so index 3 only bounds the loops; GetPos
        /// finds a date's block by testing which half-open range holds it.
        /// </summary>
        private static readonly Dictionary<int, DateTime> FirstDayOfMonthColumn = new()
        {
            { 0, new DateTime(YEAR, 1, 1) },
            { 1, new DateTime(YEAR, 5, 1) },
            { 2, new DateTime(YEAR,9,1) },
            { 3, new DateTime(YEAR+1,1,1) },
        }; //first days of month-columns, plus an off-the-end value to be used as number of days in month end,

        /// <summary>
        /// Year schedule set by SetYear; Select writes every chosen day back into it.
        /// </summary>
        private RevitTransferObjects.YearSchedule ys;
        /// <summary>
        /// Every day cell of the year in date order; selection, preview and reset loops scan this
        /// list.
        /// </summary>
        private readonly List<CalendarDayText> dayControls = new();

        public static readonly DependencyProperty HoverInfoProperty
            = DependencyProperty.Register(nameof(HoverInfo), typeof(string), typeof(MultiMonthCalendar),
                        new FrameworkPropertyMetadata(""));

        /// <summary>
        /// Status text for the hovered day or the pending schedule, held as a dependency property
        /// so it can be bound.
        /// </summary>
        public string HoverInfo
        {
            get => (string)GetValue(HoverInfoProperty);
            set => SetValue(HoverInfoProperty, value);
        }


        /// <summary>
        /// Schedule stamped onto days on release; while it is null, drags neither preview nor apply
        /// anything.
        /// </summary>
        public RevitTransferObjects.DaySchedule ScheduleToApply;
        /// <summary>
        /// Day where the current press began; null when no drag is in progress.
        /// </summary>
        private DateTime? StartSelection;
        /// <summary>
        /// Press and release days of the most recently applied selection, also set by the public
        /// Select.
        /// </summary>
        public (DateTime, DateTime)? lastSelect;

        public MultiMonthCalendar()
        {
            this.InitializeComponent();

            // a column for each month,  plus 1 for month lable each month
            // for the day-of-week of the month, plus 1 for the day of month
            for (int monthColumn = 0; monthColumn < MONTH_COLUMNS; monthColumn++)
                for (int dayOfWeek = 0; dayOfWeek < MONTH_COLUMN_WIDTH; dayOfWeek++)
                    grid.ColumnDefinitions.Add(new ColumnDefinition());

            //there is one row for day of week labels,
            //plus as many weeks as spanned by the worst case of all months
            //each month-column will span the same number of rows
            var NUM_ROWS = 1 + NumColums();
            // NumColums returns the largest row index any day uses, and NUM_ROWS adds one so that
            // rows 0 through that index all exist.
            for (int i = 0; i < NUM_ROWS; i++)
                grid.RowDefinitions.Add(new RowDefinition());


            //add lables for days of week 
            for (int monthColumn = 0; monthColumn < MONTH_COLUMNS; monthColumn++)
                foreach (DayOfWeek dayOfWeek in Enum.GetValues(typeof(DayOfWeek)))
                {
                    //HEADER for days of week
                    Label lbl = new()
                    {
                        Content = AbreviatedDayOfWeek(dayOfWeek),
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Bottom,
                        FontWeight = FontWeights.Bold,
                    };
                    Grid.SetRow(lbl, 0);
                    // Column 0 of each block holds the month label, so weekday columns start at
                    // offset 1.
                    Grid.SetColumn(lbl, MONTH_COLUMN_WIDTH * monthColumn + 1 + LogicalColumnOfDayOfWeek(dayOfWeek));
                    grid.Children.Add(lbl);
                }

            // One rotated label per month, covering the rows from the first to the last week that
            // starts inside that month.
            for (int monthIndex = 0; monthIndex < MONTH_COLUMNS; monthIndex++)
                for (DateTime monthStart = FirstDayOfMonthColumn[monthIndex]; monthStart < FirstDayOfMonthColumn[monthIndex + 1]; monthStart = monthStart.AddMonths(1))
                {
                    Label lbl = new()
                    {
                        Content = CultureInfo.CurrentUICulture.DateTimeFormat.GetAbbreviatedMonthName(monthStart.Month),
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                        FontWeight = FontWeights.Bold,
                        LayoutTransform = new RotateTransform(-90),


                    };
                    // Row of the first date in the month that falls on FIRST_DAY_OF_WEEK, i.e. the
                    // first week row that begins in this month; a partial first week row, shared
                    // with the prior month, is not counted here.
                    Grid.SetRow(lbl, GetPos(FirstWeekdayOfMonth(FIRST_DAY_OF_WEEK, monthStart.Month)).y);
                    Grid.SetColumn(lbl, MONTH_COLUMN_WIDTH * monthIndex);
                    // The span counts both end rows: e.g. first week start in row 2 and last in
                    // row 6 gives 1 + 6 − 2 = 5 rows.
                    Grid.SetRowSpan(lbl, 1 + GetPos(LastWeekdayOfMonth(FIRST_DAY_OF_WEEK, monthStart.Month)).y - GetPos(FirstWeekdayOfMonth(FIRST_DAY_OF_WEEK, monthStart.Month)).y);
                    grid.Children.Add(lbl);
                }

            // One cell per day of YEAR. Each cell starts with no schedule until SetYear fills it.
            for (DateTime monthStart = new(YEAR, 1, 1); monthStart < new DateTime(YEAR + 1, 1, 1); monthStart = monthStart.AddDays(1))
            {
                //COLOR OF DAY
                CalendarDayText calendarDayText = new(monthStart, null);
                // These handlers drive the press, drag-preview and release logic below.
                calendarDayText.MouseDown += CalendarDayText_MouseDown;
                calendarDayText.MouseUp += CalendarDayText_MouseUp;
                calendarDayText.MouseEnter += CalendarDayText_MouseEnter;


                SetPos(monthStart, calendarDayText);
                grid.Children.Add(calendarDayText);
                dayControls.Add(calendarDayText);
            }

            // Draws the line separating each month from the one above it along the week rows.
            for (int monthIndex = 0; monthIndex < MONTH_COLUMNS; monthIndex++)
                for (DateTime monthStart = FirstDayOfMonthColumn[monthIndex]; monthStart < FirstDayOfMonthColumn[monthIndex + 1]; monthStart = monthStart.AddMonths(1))
                {
                    // When the month starts a week, one straight line across the label and all
                    // seven day columns is enough.
                    if (monthStart.DayOfWeek == FIRST_DAY_OF_WEEK)
                    {
                        //FULL WEEK TOP BORDER
                        Border fullWeektopBorder = new()
                        {
                            BorderThickness = new Thickness(0, 1, 0, 0),
                            BorderBrush = Brushes.Black,
                            IsHitTestVisible = false,
                        };
                        Grid.SetRow(fullWeektopBorder, GetPos(monthStart).y);
                        Grid.SetColumn(fullWeektopBorder, MONTH_COLUMN_WIDTH * monthIndex);

                        Grid.SetRowSpan(fullWeektopBorder, 1);
                        Grid.SetColumnSpan(fullWeektopBorder, MONTH_COLUMN_WIDTH);
                        Panel.SetZIndex(fullWeektopBorder, IN_FRONT_Z);
                        grid.Children.Add(fullWeektopBorder);

                    }
                    else
                    {
                        //FIRST WEEK LEFT BORDERS
                        Border topborder = new()
                        {
                            BorderThickness = new Thickness(1, 1, 0, 0),
                            BorderBrush = Brushes.Black,
                            IsHitTestVisible = false,
                        };
                        // When the month starts mid-week, the separator steps down in two pieces.
                        // This piece runs from the first day to the end of its row, with a left
                        // edge at the first day. The next piece covers the label plus the earlier
                        // weekdays one row lower. E.g. a start at logical_x 3 spans block columns
                        // 4–7 here and block columns 0–3 below.
                        Grid.SetRow(topborder, GetPos(monthStart).y);
                        Grid.SetColumn(topborder, GetPos(monthStart).x);
                        Grid.SetRowSpan(topborder, 1);
                        Grid.SetColumnSpan(topborder, 7 - GetPos(monthStart).logical_x);
                        Panel.SetZIndex(topborder, IN_FRONT_Z);
                        grid.Children.Add(topborder);

                        //SECOND WEEK TOP BORDER
                        Border oneMoreWeeksTop = new()
                        {
                            BorderThickness = new Thickness(0, 1, 0, 0),
                            BorderBrush = Brushes.Black,
                            IsHitTestVisible = false,
                        };
                        Grid.SetRow(oneMoreWeeksTop, GetPos(monthStart).y + 1);
                        Grid.SetColumn(oneMoreWeeksTop, MONTH_COLUMN_WIDTH * monthIndex);

                        Grid.SetRowSpan(oneMoreWeeksTop, 1);
                        Grid.SetColumnSpan(oneMoreWeeksTop, 1 + GetPos(monthStart).logical_x);
                        Panel.SetZIndex(oneMoreWeeksTop, IN_FRONT_Z);
                        grid.Children.Add(oneMoreWeeksTop);
                    }
                }
        }

        /// <summary>
        /// Raised after a drag is applied, with ScheduleAppliedArgs as its arguments; the event
        /// type is plain EventHandler, so subscribers must cast.
        /// </summary>
        [Browsable(true)]
        [Category("Action")]
        [Description("Invoked when selection happens")]
        public event EventHandler ScheduleApplied;

        /// <summary>
        /// Places an element in the grid cell that GetPos computes for the date.
        /// </summary>
        private void SetPos(DateTime dt, UIElement b)
        {
            var pos = GetPos(dt);
            Grid.SetRow(b, pos.y);
            Grid.SetColumn(b, pos.x);
        }

        /// <summary>
        /// Clears the drag preview on every cell; schedules already applied stay.
        /// </summary>
        private void Unpropose()
        {
            foreach (var dc in dayControls)
                dc.ProposedSchedule = null;
        }
        /// <summary>
        /// Previews, without writing anything, the rectangle in weekday/week-of-year space between
        /// the two days. Because logical_x is the weekday column and logical_y the year-wide week,
        /// a drag from a Monday to a Friday two weeks later marks Monday–Friday of those three
        /// weeks and skips the weekends. The rectangle also reaches across month blocks.
        /// </summary>
        private void ProposeSelect(DateTime start, DateTime end, RevitTransferObjects.DaySchedule ds)
        {
            Unpropose();
            int
                x0 = Math.Min(GetPos(start).logical_x, GetPos(end).logical_x),
                x1 = Math.Max(GetPos(start).logical_x, GetPos(end).logical_x),
                y0 = Math.Min(GetPos(start).logical_y, GetPos(end).logical_y),
                y1 = Math.Max(GetPos(start).logical_y, GetPos(end).logical_y);
            foreach (var dc in dayControls)
                if (x0 <= GetPos(dc.date).logical_x && GetPos(dc.date).logical_x <= x1 &&
                    y0 <= GetPos(dc.date).logical_y && GetPos(dc.date).logical_y <= y1)
                    dc.ProposedSchedule = ds;
        }

        /// <summary>
        /// Applies ScheduleToApply to the rectangle between two days. Both days must lie in YEAR,
        /// SetYear must have run, and ScheduleToApply must be set, because the work dereferences
        /// both.
        /// </summary>
        public void Select(DateTime start, DateTime end)
        {
            Select(start, end, ScheduleToApply);
        }

        /// <summary>
        /// Uses the same rectangle test as ProposeSelect, but sets each matching cell's schedule
        /// and writes that day into the year schedule one day at a time.
        /// </summary>
        private void Select(DateTime start, DateTime end, RevitTransferObjects.DaySchedule ds)
        {
            lastSelect = (start, end);
            Unpropose();
            int
                x0 = Math.Min(GetPos(start).logical_x, GetPos(end).logical_x),
                x1 = Math.Max(GetPos(start).logical_x, GetPos(end).logical_x),
                y0 = Math.Min(GetPos(start).logical_y, GetPos(end).logical_y),
                y1 = Math.Max(GetPos(start).logical_y, GetPos(end).logical_y);
            foreach (var dc in dayControls)
                if (x0 <= GetPos(dc.date).logical_x && GetPos(dc.date).logical_x <= x1 &&
                    y0 <= GetPos(dc.date).logical_y &&GetPos(dc.date).logical_y <= y1)
                {
                    dc.Schedule = ds;
                    ys.SetDay(dc.date, ds.revitDaySchedule);
                }
        }
        /// <summary>
        /// Starts a drag at the pressed day; nothing is applied until release.
        /// </summary>
        private void CalendarDayText_MouseDown(object sender, MouseEventArgs e)
        {
            var cdt = (CalendarDayText)sender;
            StartSelection = cdt.date;
            if (ScheduleToApply != null)
                HoverInfo = EnergyAnalysis.Properties.Resources.StringSetTo + " " + ScheduleToApply.Name;
        }

        /// <summary>
        /// Applies the rectangle from the press day to this day and notifies listeners. The start
        /// is cleared in every case, so a release with no recorded press does nothing.
        /// </summary>
        private void CalendarDayText_MouseUp(object sender, MouseEventArgs e)
        {
            var cdt = (CalendarDayText)sender;
            if (StartSelection != null && ScheduleToApply != null)
            {
                    HoverInfo = EnergyAnalysis.Properties.Resources.StringSetTo + " " + ScheduleToApply.Name;
                Select(StartSelection.Value, cdt.date, ScheduleToApply);
                Unpropose();
                ScheduleApplied?.Invoke(this, new ScheduleAppliedArgs(StartSelection.Value, cdt.date));
            }
            StartSelection = null;
        }
        /// <summary>
        /// With the left button held during a drag, previews the rectangle. Otherwise it shows
        /// month, date separator, day, the StringIs resource and the day's schedule name. It also
        /// drops any pending start, so entering a cell with the button up cancels the drag.
        /// </summary>
        private void CalendarDayText_MouseEnter(object sender, MouseEventArgs e)
        {
            var cdt = (CalendarDayText)sender;
            if (e.LeftButton == MouseButtonState.Pressed && StartSelection != null && ScheduleToApply != null)
            {
                HoverInfo = EnergyAnalysis.Properties.Resources.StringSetTo + " " + ScheduleToApply.Name;
                ProposeSelect(StartSelection.Value, cdt.date, ScheduleToApply);
            }
            else
            {
                HoverInfo = cdt.date.Month.ToString() + CultureInfo.CurrentUICulture.DateTimeFormat.DateSeparator + cdt.date.Day.ToString()
                    + " " + EnergyAnalysis.Properties.Resources.StringIs + " " + cdt.Schedule.Name;
                StartSelection = null;
                Unpropose();
            }
        }
        /// <summary>
        /// Loads each day's schedule from the given year schedule and resets drag state, hover text
        /// and preview. Hover and selection both depend on this having run.
        /// </summary>
        public void SetYear(RevitTransferObjects.YearSchedule yearSchedule)
        {
            ys = yearSchedule;
            foreach (var dc in dayControls)
                dc.Schedule = ys.GetDay(dc.date);
            StartSelection = null;
            HoverInfo = "";
            Unpropose();
        }
        /// <summary>
        /// Compares by Revit element Id rather than by reference, because GetDay builds a new
        /// DaySchedule wrapper on every call.
        /// </summary>
        public bool InUse(RevitTransferObjects.DaySchedule daySchedule)
        {
            foreach (var dc in dayControls)
                if (dc.Schedule.revitDaySchedule.Id == daySchedule.revitDaySchedule.Id)
                    return true;
            return false;
        }
        /// <summary>
        /// Keeps only the first character of the culture's abbreviated day name as the column
        /// header.
        /// </summary>
        private static string AbreviatedDayOfWeek(DayOfWeek dow)
        {
            return CultureInfo.CurrentUICulture.DateTimeFormat.GetAbbreviatedDayName(dow).Remove(1);
        }

        /// <summary>
        /// x and y are grid cell coordinates inside a month block. logical_x is the weekday column
        /// 0–6, and logical_y is the week index counted across the whole year, used for selection
        /// rectangles.
        /// </summary>
        private class Pos
        {
            public readonly int logical_x, logical_y, x, y;

            public Pos(int x, int y, int logical_x, int logical_y)
            {
                this.logical_x = logical_x;
                this.logical_y = logical_y;
                this.x = x;
                this.y = y;
            }
        }
        /// <summary>
        /// Example for a Sunday-first culture, where 1 Jan 2023 is a Sunday and so column 0. 1 Feb
        /// is 31 days in, giving logical_x 31 % 7 = 3 and logical_y 4. It lies in block 0, so x = 1
        /// + 3 = 4 and y = 1 + 31 / 7 = 5.
        /// </summary>
        private Pos GetPos(DateTime dt)
        {
            // Only dates in YEAR have cells; any other year throws.
            if (dt.Year != YEAR)
                throw new ArgumentOutOfRangeException("dt", "unsupported year");
            var raw = dt - new DateTime(dt.Year, 1, 1); //days from approximate calendar origin
            // Adding Jan 1's column aligns the count so that multiples of 7 fall on
            // FIRST_DAY_OF_WEEK, which makes logical_x the weekday column of dt itself.
            var logical_x = (raw.Days + LogicalColumnOfDayOfWeek(new DateTime(dt.Year, 1, 1).DayOfWeek)) % 7; // "DayOfWeek" rank, starting from zero at the first day of the year
            var logical_y = (raw.Days + LogicalColumnOfDayOfWeek(new DateTime(dt.Year, 1, 1).DayOfWeek)) / 7; // "week number", starting from zero at the first occurance of the first day of the week 
            // Fallback cell. Every date in YEAR lies in one block, so the loop below overwrites
            // it.
            int x = 1 + logical_x, y = 1 + logical_y;
            for (int i = 0; i < MONTH_COLUMNS; i++)
            {
                if (FirstDayOfMonthColumn[i] <= dt && dt < FirstDayOfMonthColumn[i + 1])
                {
                    raw = dt - FirstDayOfMonthColumn[i]; //days from approximate month origin
                    x = MONTH_COLUMN_WIDTH * i + 1 + logical_x;
                    // Rows restart at 1 in each block, counting weeks from the block's first day,
                    // so the three blocks sit side by side in the same rows.
                    y = 1 + (LogicalColumnOfDayOfWeek(FirstDayOfMonthColumn[i].DayOfWeek) + raw.Days) / 7; // "week number", starting from zero at the first occurance of the first day of the week in the month
                }

            }
            return new Pos(x, y, logical_x, logical_y);
        }

        /// <summary>
        /// Finds the first date in the given month of YEAR that falls on the weekday. Every month
        /// has at least seven days, so the loop always returns.
        /// </summary>
        private static DateTime FirstWeekdayOfMonth(DayOfWeek dayOfWeek, int month)
        {
            for (DateTime first = new(YEAR, month, 1); first < new DateTime(YEAR, month, 1).AddMonths(1); first = first.AddDays(1))
                if (first.DayOfWeek == dayOfWeek) return first;
            throw new Exception("Should not be reachable");

        }
        /// <summary>
        /// Works like FirstWeekdayOfMonth, but scans backwards from the month's last day.
        /// </summary>
        private static DateTime LastWeekdayOfMonth(DayOfWeek dayOfWeek, int month)
        {
            DateTime last;
            for (last = new DateTime(YEAR, month, 1).AddMonths(1).AddDays(-1); last >= new DateTime(YEAR, month, 1); last = last.AddDays(-1))
                if (last.DayOfWeek == dayOfWeek) return last;
            throw new Exception("Should not be reachable");

        }

        /// <summary>
        /// Largest row index any block uses, found from each block's last day; the constructor adds
        /// one for the header row.
        /// </summary>
        private int NumColums()
        {
            int max = 0;
            for (int i = 0; i < MONTH_COLUMNS; i++)
            {
                int numWeeks = GetPos(FirstDayOfMonthColumn[i + 1].AddDays(-1)).y;
                if (numWeeks > max)
                    max = numWeeks;

            }
            return max;
        }


    }
}
