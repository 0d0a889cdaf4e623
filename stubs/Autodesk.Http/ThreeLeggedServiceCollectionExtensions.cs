// Stand-in for the maker's REST client library: registers the signer of a three-legged client, taken from its options.
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Autodesk.Http
{
    public static class ThreeLeggedServiceCollectionExtensions
    {
        public static IServiceCollection ConfigureOAuth2ThreeLeggedClient<TClient, TOptions>(this IServiceCollection services, Func<TOptions, IRestRequestSigner> signer)
            where TOptions : class
        {
            return services.AddSingleton(provider => new ThreeLeggedAuthorization<TClient>(signer(provider.GetRequiredService<IOptions<TOptions>>().Value)));
        }
    }
}
