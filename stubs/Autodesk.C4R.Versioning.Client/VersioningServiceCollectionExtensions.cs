// Stand-in for the cloud model versioning service's REST client library: registers the versioning client.
using Microsoft.Extensions.DependencyInjection;

namespace Autodesk.C4R.Versioning.Client
{
    public static class VersioningServiceCollectionExtensions
    {
        public static IServiceCollection AddVersioningDefault(this IServiceCollection services) =>
            services.AddSingleton<IVersioningClient, VersioningClient>();
    }
}
