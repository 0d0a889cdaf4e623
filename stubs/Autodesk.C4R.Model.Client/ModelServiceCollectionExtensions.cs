// Stand-in for the cloud model service client: registers every model client, each built from the ModelOptions.
using Microsoft.Extensions.DependencyInjection;

namespace Autodesk.C4R.Model.Client
{
    public static class ModelServiceCollectionExtensions
    {
        public static IServiceCollection AddModelDefault(this IServiceCollection services)
        {
            services.AddSingleton<IModelPermissionClient, ModelPermissionClient>();
            services.AddSingleton<IModelDataClient, ModelDataClient>();
            services.AddSingleton<IModelsDataClient, ModelsDataClient>();
            return services.AddSingleton<ISyncQueueClient, SyncQueueClient>();
        }
    }
}
