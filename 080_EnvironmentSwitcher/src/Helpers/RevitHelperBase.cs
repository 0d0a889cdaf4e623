/*
 * Shared Revit.ini plumbing for the helpers. It derives the ini folder from this program's own
 * file version, detects the file's encoding, and reads or deletes a bracketed section by line
 * index. A section starts at the line containing the tag and ends at the next line containing '['.
 * Each method that rewrites the file writes it back with the encoding found by GetEncoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace EnvironmentSwitcher.Helpers
{
    public class RevitHelperBase
    {
        public readonly OutputFileAppender OutputFileAppender;
        /// <summary>
        /// Matched with Contains, so a line holding this text with anything around it also counts
        /// as the tag.
        /// </summary>
        protected const string RecentFilesTag = "[Recent File List]";
        public RevitHelperBase(OutputFileAppender outputFileAppender)
        {
            OutputFileAppender = outputFileAppender;
        }

        public static string GetRevitIniFileLocation()
        {
            // Adds 2000 to the assembly's major file version, so a major of 7 gives the folder
            // 'Autodesk Revit 2007' under the roaming application data folder's Autodesk\Revit
            // path.
            var version = 2000 + GetRevitMajorVersion();
            var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var revitVersionString = $"Autodesk Revit {version}";
            return Path.Combine(appDataPath, "Autodesk", "Revit", revitVersionString);
        }

        public static int GetRevitMajorVersion()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);
            // new Version throws if FileVersion is null or not dotted numbers, so the assembly
            // must carry a numeric file version.
            var version = new Version(fileVersionInfo.FileVersion);
            return version.Major;
        }

        public bool RevitIniFileExists()
        { 
            var path = GetRevitIniFilePath();
            var fileExists = File.Exists(path);

            if (!fileExists)
            {
                OutputFileAppender.Append("RevitIniFileExists - Revit.ini missing at path = '" + path + "'");
            }

            return fileExists;
        }
        public string GetRevitIniFilePath() => Path.Combine(GetRevitIniFileLocation(), "Revit.ini");
        public string GetRecentFileRelativePath() => GetRevitIniFileLocation();
        /// <summary>
        /// Returns the non-empty lines between the tag line and the next line containing '[', or an
        /// empty list when the tag is absent. Example: [A], x=1, [Recent File List], f1, blank, [B]
        /// yields just f1. A section that runs to the end of the file takes every remaining line.
        /// </summary>
        public List<string> ReadLinesBetweenTags(string tagName, string pathToRevitIni)
        {
            OutputFileAppender.Append($"{nameof(ReadLinesBetweenTags)}- {tagName} - Revit.ini path = {pathToRevitIni}");
            var encoding = GetEncoding(pathToRevitIni);
            OutputFileAppender.Append("ReadLinesBetweenTags - Encoding = " + encoding.EncodingName);
            var iniLines = File.ReadAllLines(pathToRevitIni, encoding);

            int tagLineIndex = -1;
            int firstNewTag = -1;
            for (int i = 0; i < iniLines.Length; i++)
            {
                var iniLine = iniLines[i];
                if (iniLine.Contains(tagName))
                {
                    //Found recent tag
                    tagLineIndex = i;
                }
                else if (iniLine.Contains("[") && tagLineIndex != -1)
                {
                    //Found next [Tag] after recent tag
                    firstNewTag = i;
                    break;
                }
            }

            if (tagLineIndex == -1)
            {
                return new List<string>();
            }

            if (firstNewTag == -1)
            {
                firstNewTag = iniLines.Length;
            }

            // attempt to remove empty links
            var tagFilteredLines  = iniLines.Where((t,index) => index > tagLineIndex && index < firstNewTag ).ToList();

            // Whitespace-only lines are not empty by IsNullOrEmpty, so they are returned.
            return tagFilteredLines.Where(x=> !string.IsNullOrEmpty(x)).ToList();
        }

        /// <summary>
        /// Removes the tag's line together with the lines after it, up to but not including the
        /// next line containing '['. Nothing is written when the tag is absent.
        /// </summary>
        public void RemoveTag(string tag)
        {
            var pathToRevitIni = GetRevitIniFilePath();
            OutputFileAppender.Append("RemoveTag - Revit.ini path = " + pathToRevitIni);
            var encoding = GetEncoding(pathToRevitIni);
            OutputFileAppender.Append("RemoveTag - Encoding = " + encoding.EncodingName);
            var iniLines = File.ReadAllLines(pathToRevitIni, encoding);
            int tagIndex = -1;
            int firstNewTag = -1;
            for (int i = 0; i < iniLines.Length; i++)
            {
                var iniLine = iniLines[i];
                if (iniLine.Contains(tag))
                {
                    //Found recent tag
                    tagIndex = i;
                }
                else if (iniLine.Contains("[") && tagIndex != -1)
                {
                    //Found next [Tag] after recent tag
                    firstNewTag = i;
                    break;
                }
            }

            //Return if we did not find recent tag
            if (tagIndex == -1)
            {
                return;
            }

            //If there was no tag after recent tag it means recent tag was the last tag (which we ended up removing)
            if (firstNewTag == -1)
            {
                firstNewTag = iniLines.Length;
            }

            var updatedIniLines = iniLines.Where((t, index) => index < tagIndex || !(index < firstNewTag)).ToList();

            OutputFileAppender.Append("RemoveTag - Removing recent files");

            File.WriteAllLines(pathToRevitIni, updatedIniLines, encoding);
        }

        /// <summary>
        /// Opens the file with byte order mark detection and Encoding.Default as the fallback.
        /// StreamReader settles CurrentEncoding only after a read, which is why one character is
        /// read. An empty file, or one without a byte order mark, reports Encoding.Default.
        /// </summary>
        public static Encoding GetEncoding(string filename)
        {
            using var reader = new System.IO.StreamReader(filename, System.Text.Encoding.Default, true);

            if (reader.Peek() >= 0) // you need this!
                reader.Read();

            return reader.CurrentEncoding;
        }
    }
}
