// Stand-in for the host's API: an operating schedule of a year, a day schedule a day: its parameter "Default" names the day
// schedule of every day, "Day<n>" that of the n-th day of the year.
using System;

namespace Autodesk.Revit.DB.Analysis
{
    public class BuildingOperatingYearSchedule : Element
    {
        public BuildingOperatingYearSchedule(Document document) : base(document)
        {
        }

        public string ScheduleName
        {
            get => LookupParameter(nameof(ScheduleName))?.AsString() ?? Name;
            set => ParameterStore[nameof(ScheduleName)] = value;
        }

        public BuildingOperatingDaySchedule GetScheduleForDay(DateTime day) =>
            Document.GetElement((LookupParameter("Day" + day.DayOfYear) ?? LookupParameter("Default"))?.AsElementId()) as BuildingOperatingDaySchedule;

        public void SetScheduleForDay(DateTime day, BuildingOperatingDaySchedule schedule)
        {
            if (day.Kind != DateTimeKind.Utc)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The day must be given in UTC.");
            }
            ParameterStore["Day" + day.DayOfYear] = schedule.Id;
        }
    }
}
