using System.Collections.Generic;

namespace Autodesk.Revit.Config.Client
{
    /// <summary>
    /// Extensions for reading Revit configuration
    /// </summary>
    public static class RevitConfigurationExtension
    {
        /// <summary>
        /// Gets the PubNub origin
        /// </summary>
        /// <param name="configuration">RevitConfiguration </param>
        /// <returns>PubNub origin</returns>
        public static string GetPubNubOrigin(this RevitConfiguration configuration)
        {
            // Returns only the host, unlike the other origin getters, which prefix the scheme.
            return configuration?.PubNub?.Origin?.Host;
        }

        private static string JoinSchemeAndHost(Origin origin)
        {
            var host = origin?.Host;
            var schema = origin?.Scheme;
            if (string.IsNullOrEmpty(host) || string.IsNullOrEmpty(schema))
            {
                return null;
            }

            return $"{schema}://{host}";
        }

        /// <summary>
        /// Gets the Laf origin
        /// </summary>
        /// <param name="configuration">RevitConfiguration </param>
        /// <returns>Laf origin</returns>
        public static string GetLafOrigin(this RevitConfiguration configuration)
        {
            return JoinSchemeAndHost(configuration?.Laf?.Origin);
        }

        /// <summary>
        /// Gets the Ups origin
        /// </summary>
        /// <param name="configuration">RevitConfiguration </param>
        /// <returns>Ups origin</returns>
        public static string GetUpsOrigin(this RevitConfiguration configuration)
        {
            return JoinSchemeAndHost(configuration?.Ups?.Origin);
        }

        /// <summary>
        /// Gets the Forge origin
        /// </summary>
        /// <param name="configuration">RevitConfiguration </param>
        /// <returns>Forge origin</returns>
        public static string GetForgeOrigin(this RevitConfiguration configuration)
        {
            return JoinSchemeAndHost(configuration?.Forge?.Origin);
        }

        /// <summary>
        /// Gets the RevitHome pageSize
        /// </summary>
        /// <param name="configuration">RevitConfiguration </param>
        /// <returns>RevitHome pageSize</returns>
        public static int GetModelHistoryPageSize(this RevitConfiguration configuration)
        {
            // A page size of 0 in the JSON is returned as 0; only a missing section falls back to
            // 15000.
            return configuration?.RevitHome?.ModelHistory?.PageSize ?? RevitCloudClientSettingsWrapper.DefaultModelHistoryPageSize;
        }

        ///<summary><para>Gets whether insight is enabled or not</para></summary>
        public static bool GetInsightEnabled(this RevitConfiguration configuration)
        {
            // Insight is off when the configuration or its Insight section is missing.
            return configuration?.Insight?.Enabled ?? false;
        }

        /// <summary>
        /// Gets the Revit Accelerator Settings
        /// </summary>
        /// <param name="configuration">RevitConfiguration </param>
        /// <returns>Revit Accelerator Settings</returns>
        public static Dictionary<string, object> GetRevitAcceleratorSettings(this RevitConfiguration configuration)
        {
            return configuration?.RevitAccelerator?.Settings;
        }

        /// <summary>
        /// Gets the Revit Accelerator Help
        /// </summary>
        /// <param name="configuration">RevitConfiguration </param>
        /// <returns>Revit Accelerator Help</returns>
        public static Dictionary<string, object> GetRevitAcceleratorHelp(this RevitConfiguration configuration)
        {
            return configuration?.RevitAccelerator?.Help;
        }
    }
}
