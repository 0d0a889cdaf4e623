/*
 * Reads the settings that control extraction from the executing assembly's .config file: service
 * hosts per environment, install folders, timeouts, size limits, version ranges and export
 * options. The configuration is opened once, lazily, and every getter rereads its key from that
 * cached object on each access. Most getters never throw; they fall back to a default and log at
 * debug or warn level. The host lookups, AimLogLevel and AimDataToLocalJson have no fallback. The
 * Dynamo install path is resolved in a fixed order: an environment override, then a setting, then
 * the registry.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Configuration;

using Autodesk.ExtractorUtility;
using log4net;

using Microsoft.Win32;
using System.Reflection;

namespace Autodesk.ExtractorUtility
{
    public static class Config
    {
        /*** non-configuration constants **/
        public static readonly int MIN_TIMEOUT = 60; //min value for configurable timeouts is 60 seconds

        /// <summary>
        /// Used by MaxParallelism when the key is absent or not an integer.
        /// </summary>
        public static readonly int DEFAULT_MAX_PARALLELISM = 4;

        // The floor file size beyond which multi-process will be used. 10MB/
        public static readonly long DEFAULT_MULTI_PROCESS_FLOOR_FILE_SIZE = 10 * 1024 * 1024;

        // The ceiling file size beyond which multi-process cannot be used. 500MB/
        public static readonly long DEFAULT_MULTI_PROCESS_CEILING_TOTAL_FILES_SIZE = 500 * 1024 * 1024;

        /// <summary>
        /// Set this before the first setting is read. The lazy config is built once from whichever
        /// assembly is current at that moment, while TempRoot reads the assembly name on every
        /// call.
        /// </summary>
        public static Assembly ExecutorAssembly
        {
            get => executorAssembly ?? Assembly.GetEntryAssembly();
            set => executorAssembly = value;
        }
        /*** non-configuration constants **/

        private static readonly ILog logger = LogManager.GetLogger(typeof(Config));

        /// <summary>
        /// Null until set, in which case the entry assembly is used.
        /// </summary>
        private static Assembly executorAssembly;

        /// <summary>
        /// config poperty.
        /// </summary>
        private static readonly Lazy<Configuration> config = new Lazy<Configuration>(() =>
        {
            // OpenExeConfiguration with an assembly path opens that path plus ".config". Lazy
            // builds it once and thread-safely, so edits to the file afterwards are not seen by
            // this process.
            string exeConfigPath = ExecutorAssembly.Location;
            return ConfigurationManager.OpenExeConfiguration(exeConfigPath);
        });


        /// <summary>
        /// get forge base url via environment
        /// </summary>
        public static string ForgeOAuthBaseUrl(EnvironmentCode envCode)
        {
            // The key is the prefix plus the environment code's string form in lower case, so a
            // code named Foo reads "ForgeOAuthBaseUrl.foo". A missing key makes the indexer return
            // null, and this throws instead of returning a default.
            return config.Value.AppSettings.Settings["ForgeOAuthBaseUrl." + envCode.ToString().ToLower()].Value;
        }

        /// <summary>
        /// Uses the same lowercase-suffix key scheme and the same lack of fallback as
        /// ForgeOAuthBaseUrl.
        /// </summary>
        public static string
                    RcmVersioningHost(EnvironmentCode envCode)
        {
            return config.Value.AppSettings.Settings[$"RcmVersioningHost.{envCode.ToString().ToLower()}"].Value;
        }

        /// <summary>
        /// Like RcmVersioningHost, but with the "RcmGatewayHost." prefix.
        /// </summary>
        public static string RcmGatewayHost(EnvironmentCode envCode) {
            return config.Value.AppSettings.Settings[$"RcmGatewayHost.{envCode.ToString().ToLower()}"].Value;
        }

        /// <summary>
        /// Returns null both when the configured folder does not exist and when the key is missing
        /// or reading fails, in which case the catch logs an error. Callers only need a null check.
        /// </summary>
        public static string GetIfcConfigPath()
        {
            try
            {
                string path = config.Value.AppSettings.Settings["IfcAddin"].Value;

                if (!Directory.Exists(path))
                {
                    logger.Info("Revit IFC Addin does not exist: " + path);
                    return null;
                }

                return path;
            }
            catch (Exception exception)
            {
                logger.Error("Unable to load extractor ifc addin config", exception);
                return null;
            }
        }

        /// <summary>
        ///  return: Dynamo installation path. if return null, it can not find revit installation path. this is a mandatory.
        /// </summary>
        /// <returns></returns>
        public static string GetDynamoInstallationPath(string versionString)
        {
            // Resolution order: RevitInstalledDirectory is used only when IsRunningRegression is
            // exactly "1"; otherwise, or when it is empty, the RevitFolder setting; then the
            // registry if the folder is still empty or missing. The result can be null or a folder
            // that does not exist, and both are only logged, so callers must check it.
            string dynamoFolder = null;
            var isRunningRegression = Environment.GetEnvironmentVariable("IsRunningRegression");
            if (isRunningRegression == "1")
            {
                dynamoFolder = Environment.GetEnvironmentVariable("RevitInstalledDirectory");
            }

            if (string.IsNullOrEmpty(dynamoFolder))
            {
                try
                {
                    dynamoFolder = config.Value.AppSettings.Settings["RevitFolder"].Value;
                }
                catch
                {
                    dynamoFolder = null;
                }
            }

            if (string.IsNullOrEmpty(dynamoFolder) || !Directory.Exists(dynamoFolder))
            { 
                // The registry result replaces the value only when it is not null. A configured
                // folder that is missing therefore survives and is reported below as not existing.
                dynamoFolder = GetRevitInstallationPathFromRegistry(versionString) ?? dynamoFolder;
            }

            if (string.IsNullOrEmpty(dynamoFolder))
            {
                logger.Error("Revit Core Engine is not specified.");
            }
            else if (!Directory.Exists(dynamoFolder))
            {
                logger.Error("Specified Revit Core Engine does not exist: " + dynamoFolder);
            }
            else
            {
                logger.Info("Find Revit Core Engine at " + dynamoFolder);
            }

            return dynamoFolder;
        }

        /// <summary>
        /// This timeout was implemented for entire tool (Dynamo) to stop down.
        /// </summary>
        public static int JobTimeout
        {
            // Value in seconds, floored at MIN_TIMEOUT. For example "300" gives 300, "30" gives
            // 60, and a missing key or "abc" lands in the catch and gives 60.
            get
            {
                int t;
                try
                {
                    t = Math.Max(MIN_TIMEOUT, int.Parse(config.Value.AppSettings.Settings["JobTimeout"].Value));
                }
                catch
                {
                    t = MIN_TIMEOUT;
                    logger.DebugFormat(
                        "Failed to read configuration variable: JobTimeout. Default to {0}",
                        t);
                }
                return t;
            }
        }

        /// <summary>
        // This timeout was implemented to kill the Dynamo. If Dynamo doesn't open the rvt file in one minute, it will be killed.
        /// </summary>
        public static int OpenFileTimeout
        {
            get
            {
                int t;
                try
                {
                    // Same rule as JobTimeout: parsed seconds, at least MIN_TIMEOUT, and 60 on any
                    // failure.
                    t = Math.Max(MIN_TIMEOUT, int.Parse(config.Value.AppSettings.Settings["OpenFileTimeout"].Value));
                }
                catch
                {
                    t = MIN_TIMEOUT;
                    logger.DebugFormat(
                        "Failed to read configuration variable: OpenFileTimeout. Default to {0}",
                        t);
                }
                return t;
            }
        }

        public static int CreateInitialBubbleTimeout
        {
            get
            {
                int t;
                try
                {
                    // Same parsing and floor as JobTimeout, under the CreateInitialBubbleTimeout
                    // key.
                    t = Math.Max(MIN_TIMEOUT, int.Parse(config.Value.AppSettings.Settings["CreateInitialBubbleTimeout"].Value));
                }
                catch
                {
                    t = MIN_TIMEOUT;
                    logger.DebugFormat(
                        "Failed to read configuration variable: CreateInitialBubbleTimeout. Default to {0}",
                        t);
                }
                return t;
            }
        }

        public static int ExportPngTimeout
        {
            get
            {
                int t;
                try
                {
                    // Same parsing and floor as JobTimeout, under the ExportPngTimeout key.
                    t = Math.Max(MIN_TIMEOUT, int.Parse(config.Value.AppSettings.Settings["ExportPngTimeout"].Value));
                }
                catch
                {
                    t = MIN_TIMEOUT;
                    logger.DebugFormat(
                        "Failed to read configuration variable: ExportPngTimeout. Default to {0}",
                        t);
                }
                return t;
            }
        }

        public static int ExportSvfTimeout
        {
            get
            {
                int t;
                try
                {
                    // Same parsing and floor as JobTimeout, under the ExportSvfTimeout key.
                    t = Math.Max(MIN_TIMEOUT, int.Parse(config.Value.AppSettings.Settings["ExportSvfTimeout"].Value));
                }
                catch
                {
                    t = MIN_TIMEOUT;
                    logger.DebugFormat(
                        "Failed to read configuration variable: ExportSvfTimeout. Default to {0}",
                        t);
                }
                return t;
            }
        }

        public static int Export2DViewTimeout
        {
            get
            {
                int t;
                try
                {
                    // Same parsing and floor as JobTimeout, under the Export2DViewTimeout key.
                    t = Math.Max(MIN_TIMEOUT, int.Parse(config.Value.AppSettings.Settings["Export2DViewTimeout"].Value));
                }
                catch
                {
                    t = MIN_TIMEOUT;
                    logger.DebugFormat(
                        "Failed to read configuration variable: Export2DViewTimeout. Default to {0}",
                        t);
                }
                return t;
            }
        }

        public static int ExportToAimTimeout
        {
            get
            {
                int t;
                try
                {
                    // The key is the property name "ExportToAimTimeout". In the log message below,
                    // the doubled braces leave a literal {0} after interpolation for DebugFormat
                    // to fill.
                    t = Math.Max(MIN_TIMEOUT, int.Parse(config.Value.AppSettings.Settings[nameof(ExportToAimTimeout)].Value));
                }
                catch
                {
                    t = MIN_TIMEOUT;
                    logger.DebugFormat(
                        $"Failed to read configuration variable: {nameof(ExportToAimTimeout)}. Default to {{0}}",
                        t);
                }
                return t;
            }
        }
        
        public static int CloseFileTimeout
        {
            get
            {
                int t;
                try
                {
                    // Same parsing and floor as JobTimeout, under the CloseFileTimeout key.
                    t = Math.Max(MIN_TIMEOUT, int.Parse(config.Value.AppSettings.Settings["CloseFileTimeout"].Value));
                }
                catch
                {
                    t = MIN_TIMEOUT;
                    logger.DebugFormat(
                        "Failed to read configuration variable: CloseFileTimeout. Default to {0}",
                        t);
                }
                return t;
            }
        }

        public static int ExportViewportTimeout
        {
            get
            {
                int t;

                try
                {
                    // Same parsing and floor as JobTimeout, under the ExportViewportTimeout key.
                    t = Math.Max(MIN_TIMEOUT, int.Parse(config.Value.AppSettings.Settings["ExportViewportTimeout"].Value));
                }
                catch
                {
                    t = MIN_TIMEOUT;
                    logger.DebugFormat(
                        "Failed to read configuration variable: ExportViewportTimeout. Default to {0}",
                        t);
                }
                return t;
            }
        }

        public static int SvfGeometryPackSize
        {
            get
            {
                // Unlike the timeouts, there is no floor here: any integer in the file, including
                // zero or a negative one, is returned unchanged.
                int t = ConvertionOptions.DEFAULT_SVF_GEOMETRYPACK_SIZE;
                try
                {
                    t = int.Parse(config.Value.AppSettings.Settings["SvfGeometryPackSize"].Value);
                }
                catch
                {
                    logger.DebugFormat(
                        "Failed to read configuration variable: SvfGeometryPackSize. Default to {0}",
                        t);
                }
                return t;
            }
        }

        public static bool ExportInstanceofAttribute
        {
            get
            {
                bool t = ConvertionOptions.DEFAULT_EXPORTINSTANCEOF;
                try
                {
                    // bool.Parse accepts only "true" or "false", in any case and with surrounding
                    // whitespace. "1" or "yes" throws and keeps the default.
                    t = bool.Parse(config.Value.AppSettings.Settings["ExportInstanceofAttribute"].Value);
                }
                catch
                {
                    logger.DebugFormat(
                        "Failed to read configuration variable: ExportInstanceofAttribute. Default to {0}",
                        t);
                }
                return t;
            }
        }


        public static string RasterQualityType2D
        {
            get
            {
                string t = ConvertionOptions.DEFAULT_RASTERQUALITYTYPE2D;
                try
                {
                    // A present key is returned verbatim, even when empty. The default applies
                    // only when the key is missing, because then the null entry throws inside the
                    // try.
                    t = config.Value.AppSettings.Settings["RasterQualityType2D"].Value;
                }
                catch
                {
                    logger.DebugFormat(
                        "Failed to read configuration variable: RasterQualityType2D. Default to {0}",
                        t);
                }
                return t;
            }
        }

        private static string GetRevitInstallationPathFromRegistry(string versionString = "2014")
        {
            // Only the part before the first dot matters. "2023.1" becomes "2023", and anything
            // that is not a number makes Convert.ToInt32 throw inside the try, which yields null.
            var versionpart = versionString.Split(new char[1] { '.' })[0];
            string dynamoPath = null;
            try
            {
                RegistryKey key = null;
                // From 2022 on, the key is RevitEngine\<year>. Earlier years add the RX-01:0000
                // subkey, so "2021" reads RevitEngine\2021\RX-01:0000.
                if (Convert.ToInt32(versionpart) >= 2022)
                {
                    key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Autodesk\\RevitEngine\\" + versionpart);
                }
                else
                {
                    key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Autodesk\\RevitEngine\\" + versionpart + "\\" + @"RX-01:0000");
                }

                if (key != null)
                {
                    dynamoPath = (string)key.GetValue("InstallationLocation");
                    // The returned path is the Rx subfolder of InstallationLocation, not the
                    // location itself.
                    dynamoPath = Path.Combine(dynamoPath, "Rx");
                }
            }
            catch (Exception exception)
            {
                logger.Error("Failed to read Dynamo path from Registry.", exception);
            }

            // Directory.Exists returns false for null, so a missing key, a registry error and a
            // missing folder all come back as null.
            if (!Directory.Exists(dynamoPath))
            {
                return null;
            }

            return dynamoPath;
        }

        /// <summary>
        /// return the root folder of Extractor's temporary files are under.
        /// </summary>
        public static string TempRoot
        {
            get
            {
                // For example, TempRoot=D:\tmp with an assembly named Foo gives D:\tmp\Foo.
                // Without the key the result is the user temp folder plus Foo. The folder is not
                // created here.
                var assemblyName = ExecutorAssembly.GetName().Name;
                var settingKeys = config.Value.AppSettings.Settings.AllKeys;

                if (settingKeys.Contains(nameof(TempRoot)))
                {
                    var tempRootFolder = config.Value.AppSettings.Settings[nameof(TempRoot)].Value;
                    return Path.Combine(tempRootFolder, assemblyName);
                }

                // set Dynamo temp folder to hardcode folder under temp folder
                return Path.Combine(Path.GetTempPath(), assemblyName);
            }
        }

        public static int MaxParallelism
        {
            get
            {
                var configKey = nameof(MaxParallelism);
                var settings = config.Value.AppSettings.Settings;
                // There are no bounds, so "0" or "-1" is returned as is. A missing or non-integer
                // value gives 4, and the warning is logged again on every read.
                if (settings.AllKeys.Contains(configKey) && int.TryParse(settings[configKey].Value, out int value)) {
                    return value;
                }

                logger.WarnFormat("Cannot find {0} in {1}, use default value {2}.", configKey, config.Value.FilePath, DEFAULT_MAX_PARALLELISM);
                return DEFAULT_MAX_PARALLELISM;
            }
        }

        public static long MultiProcessFloorFileSize
        {
            get
            {
                var configKey = nameof(MultiProcessFloorFileSize);
                var settings = config.Value.AppSettings.Settings;
                // The value is in bytes. The default is 10 * 1024 * 1024 = 10,485,760.
                if (settings.AllKeys.Contains(configKey) && long.TryParse(settings[configKey].Value, out long value)) {
                    return value;
                }

                logger.WarnFormat("Cannot find {0} in {1}, use default value {2}.", configKey, config.Value.FilePath, DEFAULT_MULTI_PROCESS_FLOOR_FILE_SIZE);
                return DEFAULT_MULTI_PROCESS_FLOOR_FILE_SIZE;
            }
        }
        public static long MultiProcessCeilingTotalFilesSize
        {
            get
            {
                var configKey = nameof(MultiProcessCeilingTotalFilesSize);
                var settings = config.Value.AppSettings.Settings;
                // The value is in bytes. The default is 500 * 1024 * 1024 = 524,288,000, which
                // still fits the int arithmetic of the constant before it is widened to long.
                if (settings.AllKeys.Contains(configKey) && long.TryParse(settings[configKey].Value, out long value)) {
                    return value;
                }

                logger.WarnFormat("Cannot find {0} in {1}, use default value {2}.", configKey, config.Value.FilePath, DEFAULT_MULTI_PROCESS_CEILING_TOTAL_FILES_SIZE);
                return DEFAULT_MULTI_PROCESS_CEILING_TOTAL_FILES_SIZE;
            }
        }

        public static int EarliestRevitFileVersion
        {
            get
            {
                int t;
                // The ?. turns a missing key into null, which TryParse rejects, giving
                // int.MaxValue. Paired with LatestRevitFileVersion falling back to int.MinValue,
                // any test of the form earliest <= v <= latest fails when the keys are absent.
                if (!int.TryParse(config.Value.AppSettings.Settings[nameof(EarliestRevitFileVersion)]?.Value, out t))
                {
                    t = int.MaxValue;
                }

                return t;
            }
        }

        public static int LatestRevitFileVersion
        {
            get
            {
                int t;
                // Falls back to int.MinValue. Only one of the two bounds has to be missing for
                // such a range test to fail.
                if (!int.TryParse(config.Value.AppSettings.Settings[nameof(LatestRevitFileVersion)]?.Value, out t))
                {
                    t = int.MinValue;
                }

                return t;
            }
        }

        public static int EarliestAECDMRevitFileVersion
        {
            get
            {
                int t;
                // Uses the same MaxValue fallback as EarliestRevitFileVersion, under its own key.
                if (!int.TryParse(config.Value.AppSettings.Settings[nameof(EarliestAECDMRevitFileVersion)]?.Value, out t))
                {
                    t = int.MaxValue;
                }

                return t;
            }
        }

        public static int LatestAECDMRevitFileVersion
        {
            get
            {
                int t;
                // Uses the same MinValue fallback as LatestRevitFileVersion, under its own key.
                if (!int.TryParse(config.Value.AppSettings.Settings[nameof(LatestAECDMRevitFileVersion)]?.Value, out t))
                {
                    t = int.MinValue;
                }

                return t;
            }
        }

        public static int ThresholdFor10000ElementsInSeconds
        {
            get
            {
                // The default is 30 seconds, and a configured value is taken as is, with no floor.
                int t = 30;
                try
                {
                    t = int.Parse(config.Value.AppSettings.Settings[nameof(ThresholdFor10000ElementsInSeconds)].Value);
                }
                catch
                {
                    logger.DebugFormat(
                        "Failed to read configuration variable: ThresholdFor10000ElementsInSeconds. Default to {0}",
                        t);
                }
                return t;
            }
        }

        public static bool ShouldExcludeElementsForGivenCategoriesOn(int currentRevitVersionNumber)
        {
            bool shouldExclude = false;
            try {
                // The setting is a comma list of versions. A missing key throws into the catch and
                // gives false, and an empty value returns false at once.
                var rawValue = config.Value.AppSettings.Settings["ExcludeElementsForGivenCategoriesOn"].Value;
                if(string.IsNullOrEmpty(rawValue)) {
                    return shouldExclude;
                }

                var parsedRevitSupportVersions = new List<int>();
                // Entries are trimmed, and those that are not integers are skipped. For example
                // "2023, 2024,x" gives [2023, 2024], so 2024 returns true and 2022 returns false.
                foreach (var revitSupportVersion in rawValue.Split(',')) {
                    if(int.TryParse(revitSupportVersion.Trim(), out int parsedRevitSupportVersion)) {
                        parsedRevitSupportVersions.Add(parsedRevitSupportVersion);
                    }
                }

                shouldExclude = parsedRevitSupportVersions.Contains(currentRevitVersionNumber);
            }
            catch
            {
                logger.DebugFormat(
                    "Failed to read configuration variable: ShouldExcludeElementsForGivenCategoriesOn. Default to {0}",
                    shouldExclude);
            }
            return shouldExclude;
        }

        /// <summary>
        /// Has no fallback: a missing key throws instead of returning a default.
        /// </summary>
        public static string AimLogLevel => config.Value.AppSettings.Settings[nameof(AimLogLevel)].Value;

        public static bool AimDataToLocalJson
        {
            get {
                var result = false;
                var setting = config.Value.AppSettings.Settings[nameof(AimDataToLocalJson)].Value;
                // True only when the value parses as a boolean and is true, such as "true" or
                // "True". An empty value, "yes" or "1" gives false.
                return !string.IsNullOrEmpty(setting) && bool.TryParse(setting, out result) && result;
            }
        }
    }

}

namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Carries no data. It marks a property or field, and at most once per member because
    /// AllowMultiple is false.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class SensitiveAttribute : Attribute
    {
        public SensitiveAttribute() { }
    }
}
