using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Configuration;

namespace Autodesk.Revit.Config.Client
{
    // Read Revit config settings from file.
    // The file to use can be set in App.config as an AppSetting with Key=ServiceConfigLocation.
    // If that AppSetting does not exist, config.json is used.
    // A file name without a folder is looked up in the folder of this Lib.
    internal class RvtConfigSettingsFileAccessor : IRvtConfigSettingsAccessor
    {
        // ctor
        public RvtConfigSettingsFileAccessor(ILogger logger)
        {
            mLog = logger;
        }
        public ILogger GetLogger()
        {
            return mLog;
        }

        public async Task<string> GetConfigSettingsDataAsync()
        {
            try
            {
                // An empty or missing AppSetting falls back to config.json.
                var tempconfiglocation = ConfigurationManager.AppSettings[ServiceConfigLocationKey];
                var _configFileLocation = string.IsNullOrEmpty(tempconfiglocation) ? DefaultServiceConfigLocation : tempconfiglocation;
                // Only a backslash marks a path with a folder; a name like "sub/config.json" is
                // still joined to the library folder.
                if (!_configFileLocation.Contains("\\"))
                {
                    // append current folder name
                    var currFolder = Path.GetDirectoryName(typeof(RevitCloudClientSettingsWrapper).Assembly.Location);
                    _configFileLocation = Path.Combine(currFolder, _configFileLocation);
                }
                mLog?.LogMessage($"Start to read Revit config from file {_configFileLocation}.");

                // The file read runs on a thread pool thread so the caller is not blocked on disk
                // I/O.
                var data = await Task.Run(() => File.ReadAllText(_configFileLocation)).ConfigureAwait(false);
                mLog?.LogMessage("Finish read Revit config from file.");
                return data;
            }
            catch (Exception ex)
            {
                var errMsg = Utils.GetExceptionMessage(ex);
                mLog?.LogMessage($"Fail to read Revit config from file: Exception {errMsg}.");
                return null;
            }
        }
        public RevitConfiguration ParseData(string jsonData) => Utils.ParseJsonDataAsConfigSettings(jsonData);

        #region IDisposable Support

        //Check to see if Dispose has already been called
        private bool disposedValue;

        //Protected implementation of Dispose pattern
        protected virtual void Dispose(bool disposing)
        {
            // Holds no resources; this only marks the object as disposed.
            if (!disposedValue && disposing)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion


        private readonly ILogger mLog;

        private static readonly string ServiceConfigLocationKey = "ServiceConfigLocation";
        private static readonly string DefaultServiceConfigLocation = "config.json";
    }
}
