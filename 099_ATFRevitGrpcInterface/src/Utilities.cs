/*
 * Helpers for versions, process lookup, timeouts and languages. GetVersion reads this assembly's
 * file version once, caches it in a static field and adds 2000 to the major part; Common uses that
 * major number to build its pipe name. Other methods turn command-line style strings into typed
 * values: a process id, a timeout in seconds, or a language LCID. A language is matched against
 * the culture-named subfolders of a given directory.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;
using System.Collections.Generic;

namespace ATFRevitGrpcInterface
{
    public static class Utilities
    {
        public static Version GetVersion()
        {
            // The version is worked out on the first call and the cached value is returned
            // afterwards.
            if (s_HostVersion == null)
            {
                Assembly thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();

                var fileVersionAttributes = thisAssembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);

                if (fileVersionAttributes.Length > 0)
                {
                    var fileVersionAtt = fileVersionAttributes[0] as AssemblyFileVersionAttribute;
                    var version = new Version(fileVersionAtt.Version);
                    s_HostVersion = new Version(version.Major + 2000, version.Minor, version.Build, version.Revision);
                }
                else
                    throw new ApplicationException(
                        $"Assembly '{thisAssembly}' must have file version (AssemblyFileVersionAttribute) specified.");
            }

            return s_HostVersion;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static Version GetFileVersion(string filePath)
        {
            var directoryPath = Path.GetDirectoryName(filePath);
            var searchFile = Path.GetFileName(filePath);
            // The file name is used as a search pattern, so wildcards in it may match several
            // files and only the first one is read; no match returns null.
            var fileList = Directory.GetFiles(directoryPath, searchFile);
            if (fileList.Length > 0)
            {
                FileVersionInfo myFileVersionInfo =
                    FileVersionInfo.GetVersionInfo(fileList[0]);
                return new Version(myFileVersionInfo.FileVersion);
            }
            return null;
        }

        public static Process FindProcess(int pid)
        {
            try
            {
                // GetProcessById throws when no process has that id; the catch turns that into a
                // null result.
                return Process.GetProcessById(pid);
            }
            catch { }

            return null;
        }

        public static int? FindProcess(string pid)
        {
            int processId;
            if (!int.TryParse(pid, out processId))
                throw new InvalidCastException("pid");

            // Returns the id only while a process with it is running; a non-numeric string throws
            // instead of returning null.
            return FindProcess(processId)?.Id;
        }

        public static TimeSpan ValidateTimeSpan(string timeout)
        {
            long numberOfSeconds;
            // The text is a whole number of seconds, e.g. "90" gives 1 minute 30 seconds.
            if (!long.TryParse(timeout, out numberOfSeconds))
                throw new ArgumentOutOfRangeException("timeout");

            var result = TimeSpan.FromSeconds(numberOfSeconds);
            // A value of "0" means no explicit timeout and maps to Common.OperationTimeout, which
            // is 24 hours.
            if (result == TimeSpan.Zero)
                return Common.OperationTimeout;

            return result;
        }

        /// <summary>
        /// Finds and validates the specified locale LCID in the rce directory
        /// </summary>
        /// <param name="rcePath"></param>
        /// <param name="languageId"></param>
        /// <returns></returns>
        public static int? FindLanguage(string rcePath, string languageId)
        {
            if (string.IsNullOrWhiteSpace(rcePath))
                throw new ArgumentNullException("rcePath");

            if (string.IsNullOrWhiteSpace(languageId))
                return null;

            int lcid;
            // If the text is not a number, lcid stays 0 and the numeric comparison below is
            // skipped.
            int.TryParse(languageId, out lcid);

            var languages = GetInstalledLanguages(rcePath);
            foreach (var culture in languages)
            {
                // Example: "en-US", "eng", "ENU" or "1033" all match an installed en-US folder.
                // The first matching culture in folder order wins.
                if (string.Equals(languageId, culture.Name, StringComparison.OrdinalIgnoreCase)
                    ||string.Equals(languageId, culture.ThreeLetterISOLanguageName, StringComparison.OrdinalIgnoreCase)
                    ||string.Equals(languageId, culture.ThreeLetterWindowsLanguageName, StringComparison.OrdinalIgnoreCase)
                    || (lcid != 0 && culture.LCID == lcid))
                    return culture.LCID;
            }
            return null;
        }

        /// <summary>
        /// Just check if the specified LCID is supported by .NET
        /// </summary>
        /// <param name="languageId"></param>
        /// <returns></returns>
        public static int? ValidateLCID(string languageId)
        {
            if (string.IsNullOrWhiteSpace(languageId))
                return null;

            int lcid;
            if (!int.TryParse(languageId, out lcid))
                return null;

            try
            {
                // The CultureInfo constructor throws for an LCID .NET does not support, which
                // yields null.
                return (new CultureInfo(lcid)).LCID;
            }
            catch
            {
                return null;
            }
        }

        private static IEnumerable<CultureInfo> GetInstalledLanguages(string rcePath)
        {
            List<CultureInfo> culturesList = new List<CultureInfo>();

            DirectoryInfo di = new DirectoryInfo(rcePath);
            // Only subfolders whose names are shaped like a culture, such as en-US, are looked at.
            var directories = di.GetDirectories("??-??");
            foreach (var directory in directories)
            {
                // Folders whose names are not known culture names give null and are left out of
                // the list.
                var cultureInfo = CreateCultureInfo(directory.Name);
                if (null != cultureInfo)
                {
                    Trace.TraceInformation($"{cultureInfo.LCID}: {cultureInfo.Name}");
                    culturesList.Add(cultureInfo);
                }
            }
            return culturesList;
        }

        private static CultureInfo CreateCultureInfo(string isoName)
        {
            CultureInfo result = null;
            try
            {
                // An unknown culture name makes the constructor throw; the exception is swallowed
                // so the caller gets null.
                result = new CultureInfo(isoName);
            }
            catch { }

            return result;
        }

        private static Version s_HostVersion;
    }

}
