// Stand-in for the model server's data storage library: registers the store that a provider name asks for.
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Autodesk.RevitServer.Storage.S3
{
    public static class StorageServiceCollectionExtensions
    {
        public static IServiceCollection AddRevitServerStorage(this IServiceCollection services, ILogger logger, string providerName)
        {
            if (!string.Equals(providerName, "S3", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("No data storage provider is named " + providerName + ".");
            return services.AddSingleton<IDataStorage>(new S3DataStorage(logger));
        }
    }
}
