// Stand-in for the host's API: a day of an operating schedule, a fraction an hour; the name and the hours are its parameters.
namespace Autodesk.Revit.DB.Analysis
{
    public class BuildingOperatingDaySchedule : Element
    {
        public BuildingOperatingDaySchedule(Document document) : base(document)
        {
        }

        public string ScheduleName
        {
            get => LookupParameter(nameof(ScheduleName))?.AsString() ?? Name;
            set => ParameterStore[nameof(ScheduleName)] = value;
        }

        public double GetValueForHour(int hour) => LookupParameter(HourName(hour))?.AsDouble() ?? 0.0;

        public void SetValueForHour(int hour, double value) => ParameterStore[HourName(hour)] = value;

        /// <summary>Creates a day schedule of zeros in the open transaction.</summary>
        public static BuildingOperatingDaySchedule Create(Document document, string name)
        {
            if (!document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Creating a schedule needs an open transaction.");
            }
            var schedule = new BuildingOperatingDaySchedule(document) { Name = name };
            schedule.ScheduleName = name;
            document.AddElement(schedule);
            return schedule;
        }

        private static string HourName(int hour)
        {
            if (hour < 0 || hour > 23)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException("An hour is 0 to 23.");
            }
            return "Hour" + hour;
        }
    }
}
