/*
 * Loads appSettings from the "<exe>.config" file that sits beside the host executable, but only
 * when that host is Revit.exe. The settings are exposed through a lazily created singleton.
 * TryGetUrlOrFullPath reads a setting and turns a relative path into an absolute path under the
 * executable's folder. When the host is not Revit.exe or the config file is missing, Settings
 * stays null and every lookup fails.
 */
using System;
using System.IO;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
namespace Autodesk.Revit.WebUI
{
    public class ConfigurationHelper
    {

        private static ConfigurationHelper _Instance;
        public KeyValueConfigurationCollection Settings { get; internal set; }

        /// <summary>
        /// The first access creates the instance and runs Initialize once. Later accesses reuse it,
        /// even if Settings ended up null.
        /// </summary>
        public static ConfigurationHelper Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ConfigurationHelper();
                    _Instance.Initialize();
                }

                return _Instance;
            }
        }

        private ConfigurationHelper()
        {
        }

        private void Initialize()
        {
            //
            // In this module, the settings are read from the Revit.exe.config file.
            //

            var revitFilePath = Process.GetCurrentProcess().MainModule.FileName;
            var revitFileName = System.IO.Path.GetFileName(revitFilePath);

            // if the host app is Revit.exe
            if (revitFileName.ToLower() == "revit.exe")
            {
                var configFilePath = revitFilePath + ".config";
                if (File.Exists(configFilePath))
                {
                    var fileMap = new ExeConfigurationFileMap();
                    fileMap.ExeConfigFilename = configFilePath;

                    Configuration configFile = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                    Settings = configFile.AppSettings.Settings;
                }
            }

        }

        /// <summary>
        /// Returns true only if the key exists and yields a non-null value. Absolute URIs and
        /// rooted paths are returned unchanged, and a relative value is returned as-is when the
        /// host is not Revit.exe. Any exception clears the result and gives false.
        /// </summary>
        public static bool TryGetUrlOrFullPath(string key, out string urlOrFullPath)
        {
            urlOrFullPath = null;
            if (Instance.Settings != null && Instance.Settings.AllKeys.Contains(key))
            {
                urlOrFullPath = Instance.Settings[key]?.Value;

                try
                {
                    if (!Uri.IsWellFormedUriString(urlOrFullPath, UriKind.Absolute) && !Path.IsPathRooted(urlOrFullPath))
                    {
                        var revitFilePath = Process.GetCurrentProcess().MainModule.FileName;
                        var revitFileName = System.IO.Path.GetFileName(revitFilePath);

                        // if the host app is Revit.exe
                        if (string.Compare("Revit.exe", revitFileName, true) == 0)
                        {
                            var dirPath = System.IO.Path.GetDirectoryName(revitFilePath);
                            // For example, the value "web\index.html" with the exe in folder D
                            // becomes the full path D\web\index.html.
                            urlOrFullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(dirPath, urlOrFullPath));
                        }
                    }
                }
                catch (Exception)
                {
                    urlOrFullPath = null;
                }
            }

            return urlOrFullPath != null;
        }
    }
}
