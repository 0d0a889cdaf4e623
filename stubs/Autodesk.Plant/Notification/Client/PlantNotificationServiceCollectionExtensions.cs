// Stand-in for the maker's plant cloud client libraries: registers the notification client, configured by its options.
using Microsoft.Extensions.DependencyInjection;

namespace Autodesk.Plant.Notification.Client
{
    public static class PlantNotificationServiceCollectionExtensions
    {
        public static IServiceCollection AddPlantNotificationClientThreeLegged(this IServiceCollection services)
        {
            return services.AddOptions().AddSingleton<IPlantNotificationClient, PlantNotificationClient>();
        }
    }
}
