using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Autodesk.Revit.Config.Client
{
    /// <summary>
    /// Defines the interface in order to allow classes to use a battery of methods to retrieve settings from different sources.
    /// </summary>
    public interface IRvtConfigSettingsAccessor : IDisposable
    {
        /// <summary>
        /// Gets the capability to write tracing messages (if indeed this is supported).
        /// </summary>
        /// <returns><see cref="ILogger"/>A reference to the current logger, if any - null otherwise.</returns>
        ILogger GetLogger();

        /// <summary>
        /// Retrieves the raw, unprocessed Revit Settings data from the current configuration source if exists.
        /// Please note the end user is still responsible for retrieving an appropriate authorization token for the service.
        /// </summary>
        /// <returns><see cref="IRvtConfigSettingsAccessor"/>a data stream with the containing contents.</returns>
        Task<string> GetConfigSettingsDataAsync();

        /// <summary>
        /// Return a strongly typed RevitConfiguration object the caller can use to introspect the settings retrieved from
        /// the respective service or other config source.
        /// </summary>
        /// <param name="jsonData">The raw, unprocessed json data retrieved from a config source.</param>
        /// <returns><see cref="RevitConfiguration"/> A deserialized, strongly typed Revit Config, or null if we cannot deserialize parse the data.</returns>
        RevitConfiguration ParseData(string jsonData);
    }
}
