// Stand-in for the maker's plant cloud client libraries: the plant notification service, which keeps the plant services' jobs.
using System.Threading.Tasks;
using Autodesk.Plant.Common.Entities;

namespace Autodesk.Plant.Notification.Client
{
    public interface IPlantNotificationClient
    {
        Task<PlantNotificationJob> GetJob(string jobId);
    }
}
