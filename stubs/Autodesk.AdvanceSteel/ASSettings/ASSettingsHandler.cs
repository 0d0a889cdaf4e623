// Stand-in for the steel settings library: the steel engine's settings by path and name, kept in a settings file of the user's (plain lines path|name=value) so that they last between runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.AdvanceSteel.ASSettings
{
    public class ASSettingsHandler
    {
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();

        private ASSettingsHandler()
        {
            if (File.Exists(FileName))
                foreach (var line in File.ReadAllLines(FileName).Where(l => l.Contains("=")))
                    m_values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
        }

        public static ASSettingsHandler Instance { get; } = new ASSettingsHandler();

        /// <summary>The settings file: ASSettings.ini in the steel folder of the user's application data.</summary>
        public static string FileName => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SteelConnections", "ASSettings.ini");

        /// <summary>The value set under the path and name, else the default.</summary>
        public object GetValue(string path, string name, object defaultValue) =>
            m_values.TryGetValue(path + "|" + name, out var value) ? value : defaultValue;

        public void SetValue(string path, string name, object value)
        {
            m_values[path + "|" + name] = Convert.ToString(value);
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            File.WriteAllLines(FileName, m_values.Select(v => v.Key + "=" + v.Value));
        }
    }
}
