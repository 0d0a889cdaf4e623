/*
 * Finds the folder holding the identity manager executable. It first looks for a running process
 * in the current Windows session and otherwise reads the HKLM registry. In the registry it prefers
 * the subkey with the highest version-like name and falls back to the base key when no subkey name
 * parses. Each path taken is logged, and a missing key or an empty Location value throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace EnvironmentSwitcher.Helpers
{
    public class JalranixIdentityManagerHelper
    {
        private readonly OutputFileAppender _outputFileAppender;
        public JalranixIdentityManagerHelper(OutputFileAppender outputFileAppender)
        {
            _outputFileAppender = outputFileAppender;
        }

        public string GetJalranixIdentityManagerLocation()
        {
            var sessionId = Process.GetCurrentProcess().SessionId;
            // Restricting the match to the caller's session keeps an instance run by another
            // logged-on user from being chosen.
            var process = Process.GetProcessesByName("JalranixIdentityManager").FirstOrDefault(x => x.SessionId == sessionId);
            // If no process matches or its main module is null, the search drops through to the
            // registry.
            if (process?.MainModule != null)
            {
                var maxJalranixIdentityPath = Path.GetDirectoryName(process.MainModule.FileName);
                _outputFileAppender.Append($"{nameof(GetJalranixIdentityManagerLocation)} - JalranixIdentityManager sessionid={sessionId}, path = '{maxJalranixIdentityPath}' .");
                return maxJalranixIdentityPath;
            }

            _outputFileAppender.Append("GetJalranixIdentityManagerLocation - JalranixIdentityManager process is not running. Searching registry for path.");
            var subKey = @"SOFTWARE\Autodesk\JalranixIdentityManager";
            using (var registryKey = Registry.LocalMachine.OpenSubKey(subKey))
            {
                if (registryKey == null)
                {
                    throw new Exception("JalranixIdentityManager Registry missing.");
                }

                // Version.TryParse needs two to four numeric parts, so "1.2" parses, while "1" or
                // "latest" is logged and skipped.
                var versionSubKeys = registryKey.GetSubKeyNames();
                var versions = new System.Collections.Generic.List<Version>();
                foreach (var versionSubKey in versionSubKeys)
                {
                    if (Version.TryParse(versionSubKey, out var version))
                    {
                        versions.Add(version);
                    }
                    else
                    {
                        _outputFileAppender.Append($"GetJalranixIdentityManagerLocation - subkey = '{versionSubKey}' is not a valid version.");
                    }
                }

                if (versions.Count > 0)
                {
                    // Compares parsed versions rather than strings, so "10.0" wins over "9.5".
                    var maxVersion = versions.Max();
                    _outputFileAppender.Append($"{nameof(GetJalranixIdentityManagerLocation)} - Max version = {maxVersion}");

                    using (var maxVersionSubKey = Registry.LocalMachine.OpenSubKey($@"{subKey}\{maxVersion}"))
                    {
                        return GetLocationFromRegistry(maxVersionSubKey);
                    }
                }
                else
                {
                    _outputFileAppender.Append("GetJalranixIdentityManagerLocation - Fallback key without version");
                    // With no parsable version subkeys, the base key itself must carry the
                    // Location value.
                    return GetLocationFromRegistry(registryKey);
                }
            }
        }

        /// <summary>
        /// Reads the "Location" value. A missing value, a non-string value and an empty string all
        /// throw.
        /// </summary>
        private string GetLocationFromRegistry(RegistryKey registryKey)
        {
            var jalranixIdentityManagerLocation = registryKey.GetValue("Location") as string;
            if (string.IsNullOrEmpty(jalranixIdentityManagerLocation))
            {
                throw new Exception("JalranixIdentityManager Location is null or empty.");
            }

            _outputFileAppender.Append("GetJalranixIdentityManagerLocation - JalranixIdentityManager location = " + jalranixIdentityManagerLocation);
            return jalranixIdentityManagerLocation;
        }
    }
}
