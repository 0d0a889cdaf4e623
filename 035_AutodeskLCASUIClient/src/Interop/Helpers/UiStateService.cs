/*
 * Persists an opaque UI state string in a file in the user's temp directory, with the file name
 * taken from settings. The constructor reads the file once and caches its content. getUiState
 * returns that cache until reloadUiStateData reads the file again, and saveUiState writes the file
 * without updating the cache. getWindowProps reads the file afresh and parses it as JSON,
 * expecting a "windowProps" object. Read failures are appended to UiStateHandler.log in the temp
 * directory and yield null, while write failures are silently ignored.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Autodesk.LCASUIClient.Interop.Helpers
{
    public enum StorageFields
    {
        JobId,
        CountryName,
        StandardName,
    }

    public class UiStateService
    {
        private readonly string _fileName = Settings1.Default.LcasUiStateFileName;
        private readonly string _filePath;
        private string _modalState;
        public UiStateService()
        {
            string directory = Path.GetTempPath();
            _filePath = Path.Combine(directory, _fileName);
            // The cache is null if the file is missing or unreadable.
            _modalState = loadUiStateFromFile();
        }

        public void saveUiState(string lcasModalState)
        {
            try
            {
                // Replaces the whole file, so the "windowProps" object survives only if the new
                // state string contains it.
                File.WriteAllText(_filePath, lcasModalState);
            }
            catch (Exception)
            {
                // Ignore if saving fails
            }
        }

        public void reloadUiStateData()
        {
            _modalState = loadUiStateFromFile();
        }

        private string loadUiStateFromFile()
        {
            try
            {
                return File.ReadAllText(_filePath);
            }
            catch (Exception e)
            {
                logException(e);
                // Ignore if loading fails
                return null;
            }
        }
        public string getUiState()
        {
            return _modalState;
        }

        public struct LcasWindowSize
        {
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public struct LcasWindowPosition
        {
            public int X { get; set; }
            public int Y { get; set; }
        }

        public class LcasWindowProps
        {
            public LcasWindowSize WindowSize { get; set; }
            public LcasWindowPosition WindowPosition { get; set; }
        }

        public LcasWindowProps getWindowProps()
        {
            try
            {
                var uiProps = File.ReadAllText(_filePath);
                JObject obj = JObject.Parse(uiProps);

                var lcasWindowProps = obj["windowProps"];
                if (lcasWindowProps != null)
                {
                    // Newtonsoft matches property names case-insensitively by default, and any
                    // fields missing from the JSON stay zero.
                    return lcasWindowProps.ToObject<LcasWindowProps>();
                }
            }
            catch (Exception e)
            {
                logException(e);
            }
            // Returns null when the key is absent or when reading or parsing fails.
            return null;
        }

        private void logException(Exception ex)
        {
            string logFilePath = Path.Combine(Path.GetTempPath(), "UiStateHandler.log");
            File.AppendAllText(logFilePath, $"{DateTime.Now}: {ex.Message}{Environment.NewLine}");
        }
    }
}
