// Stand-in for the maker's plant cloud client libraries: registers the plant projects client, configured by its options and the storage options.
using Microsoft.Extensions.DependencyInjection;

namespace Autodesk.Plant.Projects.Client
{
    public static class PlantProjectsServiceCollectionExtensions
    {
        public static IServiceCollection AddPlantProjectsClientThreeLegged(this IServiceCollection services)
        {
            return services.AddOptions().AddSingleton<IPlantProjectsClient, PlantProjectsClient>();
        }
    }
}
