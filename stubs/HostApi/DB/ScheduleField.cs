// Stand-in for the host's API: a field (column) of a schedule.
namespace Autodesk.Revit.DB
{
    public class ScheduleField
    {
        /// <summary>Stand-in plumbing: the host makes a field of a schedule.</summary>
        public ScheduleField(ViewSchedule schedule)
        {
            Schedule = schedule;
        }

        public ViewSchedule Schedule { get; }
    }
}
