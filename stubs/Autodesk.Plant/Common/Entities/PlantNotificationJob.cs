// Stand-in for the maker's plant cloud client libraries: a job of the plant services (its status and, once completed, its result as JSON text).
namespace Autodesk.Plant.Common.Entities
{
    public class PlantNotificationJob
    {
        public string Id { get; set; }

        /// <summary>e.g. "Running", "Completed" or "Failed".</summary>
        public string Status { get; set; }

        public string Data { get; set; }
    }
}
