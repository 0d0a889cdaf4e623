// Stand-in for the maker's API gateway client library: registers its clients. A three-legged client needs its
// signer registered too (ConfigureOAuth2ThreeLeggedClient), or it can't be made.
using Autodesk.Gateway.Client.Analytics;
using Autodesk.Gateway.Client.Feature;
using Autodesk.Gateway.Client.Notification;
using Microsoft.Extensions.DependencyInjection;

namespace Autodesk.Gateway.Client
{
    public static class GatewayServiceCollectionExtensions
    {
        public static IServiceCollection AddOAuth2Analytics(this IServiceCollection services) =>
            services.AddSingleton<IAnalyticsClient, AnalyticsClient>();

        public static IServiceCollection AddOAuth2FeatureFlags(this IServiceCollection services) =>
            services.AddSingleton<IFeatureFlagsClient, FeatureFlagsClient>();

        public static IServiceCollection AddOAuth2Notification(this IServiceCollection services) =>
            services.AddSingleton<INotificationClient, NotificationClient>();

        /// <summary>Registers the factory, and the client that it makes.</summary>
        public static IServiceCollection AddOAuth2ClientFactory<TClient, TFactory>(this IServiceCollection services)
            where TClient : class
            where TFactory : class, IRestClientFactory<TClient>
        {
            services.AddSingleton<TFactory>();
            return services.AddSingleton(provider => provider.GetRequiredService<TFactory>().CreateClient());
        }
    }
}
