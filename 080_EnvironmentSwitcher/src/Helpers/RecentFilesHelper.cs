/*
 * Swaps the recent-files section of Revit.ini between environments. The current section is saved
 * to a per-environment temp file first. Then the target environment's saved lines are written back
 * into the ini, or the section is removed when the target has none. Path lookup, tag removal,
 * encoding detection and section reading come from the inherited RevitHelperBase members.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EnvironmentSwitcher.Constants;

namespace EnvironmentSwitcher.Helpers
{
    public class RecentFilesHelper : RevitHelperBase
    {
        public RecentFilesHelper(OutputFileAppender outputFileAppender) : base(outputFileAppender)
        {
        }

        /// <summary>
        /// Saving runs before restoring, so switching to the same environment writes back the lines
        /// just read. Returns false when the ini is missing or any step throws; the exception
        /// message is logged.
        /// </summary>
        public bool UpdateRecentFiles(AutodeskEnvironments fromEnvironment, AutodeskEnvironments toEnvironment)
        {
            try
            {
                if (!RevitIniFileExists())
                {
                    return false;
                }

                var revitIniFilePath = GetRevitIniFilePath();
                // Holds the current lines under the recent-files tag, read through the inherited
                // ReadLinesBetweenTags.
                var recentFilesForEnvironment =
                    ReadRecentFilesFromRevitIniToBeSavedToTemp(revitIniFilePath);

                //SAVING Recent Files to TEMP
                if (!TempEnvironmentFileExists(fromEnvironment))
                {
                    CreateOrUpdateRecentFilesForEnvironmentTemp(fromEnvironment, recentFilesForEnvironment);
                }
                else
                {
                    CreateOrUpdateRecentFilesForEnvironmentTemp(fromEnvironment, recentFilesForEnvironment);
                }

                //READING Recent Files from TEMP
                if (TempEnvironmentFileExists(toEnvironment))
                {
                    var recentFilesEnv = ReadRecentFilesForEnvironment(toEnvironment);

                    // An existing but empty temp file is handled like a missing one: the section
                    // is dropped rather than written with no entries.
                    if (recentFilesEnv.Any())
                    {
                        UpdateRecentFiles(recentFilesEnv, revitIniFilePath);
                    }
                    else
                    {
                        //If the temp file of the target-env is empty we remove recent files tag from Revit.ini
                        RemoveTag(RecentFilesTag);
                    }
                }
                else
                {
                    //No file exists for the other Environment, remove the tag all together
                    RemoveTag(RecentFilesTag);
                }
                
                return true;
            }
            catch (Exception ex)
            {
                OutputFileAppender.Append(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Keeps the lines before the recent-files tag and the sections after it, then appends the
        /// tag and the given lines, so the section always ends up at the end of the file. Example:
        /// [A], a, [Recent], x, y, [B], b gives tag index 2 and next header 5, and the result is
        /// [A], a, [B], b, [Recent], then the new lines.
        /// </summary>
        public void UpdateRecentFiles(List<string> recentFiles, string pathToRevitIni)
        {
            OutputFileAppender.Append("UpdateRecentFiles - Revit.ini path = " + pathToRevitIni);
            // Reading and writing with the detected encoding keeps the ini in the encoding it
            // already had.
            var encoding = GetEncoding(pathToRevitIni);
            OutputFileAppender.Append("UpdateRecentFiles - Encoding = " + encoding.EncodingName);
            var iniLines = File.ReadAllLines(pathToRevitIni, encoding);
            int recentFilesLineIndex = -1;
            int firstNewTag = -1;
            for (int i = 0; i < iniLines.Length; i++)
            {
                var iniLine = iniLines[i];
                if (iniLine.Contains(RecentFilesTag))
                {
                    //Found recent tag
                    recentFilesLineIndex = i;
                }
                else if (iniLine.Contains("[") && recentFilesLineIndex != -1)
                {
                    //Found next [Tag] after recent tag
                    firstNewTag = i;
                    break;
                }
            }

            // With no tag, every existing line passes the index < Length test, so nothing is
            // removed and the section is appended.
            if(recentFilesLineIndex == -1)
            {
                recentFilesLineIndex = iniLines.Length;
            }

            // When the tag opens the last section, everything from the tag to the end of the file
            // is dropped.
            if(firstNewTag == -1)
            {
                firstNewTag = iniLines.Length;
            }

            // Blank lines are filtered only from the part after the old section; lines before it
            // are kept unchanged.
            var updatedIniLines = iniLines.Where((t,index) => index < recentFilesLineIndex || (index >= firstNewTag && !string.IsNullOrWhiteSpace(t))).ToList();

            OutputFileAppender.Append("UpdateRecentFiles - Removing old recent files");

            updatedIniLines.Add(RecentFilesTag);
            updatedIniLines.AddRange(recentFiles);

            File.WriteAllLines(pathToRevitIni, updatedIniLines,encoding);
        }

        public void CreateOrUpdateRecentFilesForEnvironmentTemp(AutodeskEnvironments environment, List<string> recentFiles)
        {
            var environmentName = ConvertToFileNameEnvironmentName(environment);
            // Overwrites the environment's temp file on each save, using Encoding.Default to match
            // the read in ReadRecentFilesForEnvironment.
            File.WriteAllLines(GetRecentFileRelativePath() + "\\" + environmentName + ".temp", recentFiles, Encoding.Default);
        }

        public List<string> ReadRecentFilesForEnvironment(AutodeskEnvironments environment)
        {
            var environmentName = ConvertToFileNameEnvironmentName(environment);
            var recentFiles = File.ReadAllLines(GetRecentFileRelativePath() + "\\" + environmentName + ".temp", Encoding.Default);
            return recentFiles.ToList();
        }

        private List<string> ReadRecentFilesFromRevitIniToBeSavedToTemp(string pathToRevitInit)
        {
            return ReadLinesBetweenTags(RecentFilesTag, pathToRevitInit);
        }

        private bool TempEnvironmentFileExists(AutodeskEnvironments environment)
        {
            var fileName = ConvertToFileNameEnvironmentName(environment);
            var path = GetRecentFileRelativePath() + "\\" + fileName + ".temp";
            var fileExists = File.Exists(path);

            if (!fileExists)
            {
                OutputFileAppender.Append("TempEnvironmentFileExists - TempFile missing at path = '" + path + "'");
            }

            return fileExists;
        }

        /// <summary>
        /// Any enum value other than the two listed throws ArgumentException, which the
        /// environment-level UpdateRecentFiles catches and turns into false.
        /// </summary>
        private string ConvertToFileNameEnvironmentName(AutodeskEnvironments environment)
        {

            switch (environment)
            {
                case AutodeskEnvironments.Commercial:
                    return "RecentFilesCommercial";
                case AutodeskEnvironments.FedRamp:
                    return "RecentFilesAutodeskforGovernment";
                default:
                    throw new ArgumentException("Environment not defined for filename conversion.");
            }
        }
    }
}
