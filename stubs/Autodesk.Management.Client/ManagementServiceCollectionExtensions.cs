// Stand-in for the cloud management service's REST client library: registers the management client, which acts
// for the signed-in user (its signer is registered with ConfigureOAuth2ThreeLeggedClient).
using Microsoft.Extensions.DependencyInjection;

namespace Autodesk.Management.Client
{
    public static class ManagementServiceCollectionExtensions
    {
        public static IServiceCollection AddOAuth2Management(this IServiceCollection services) =>
            services.AddSingleton<IManagementClient, ManagementClient>();
    }
}
