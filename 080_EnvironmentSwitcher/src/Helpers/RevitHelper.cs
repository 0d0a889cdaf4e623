/*
 * Detects whether a process named by RevitProcessName runs in the current user session. It also
 * strips the [Recent File List] section from Revit.ini, finding the section the same way
 * RevitHelperBase.RemoveTag does.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using EnvironmentSwitcher.Constants;

namespace EnvironmentSwitcher.Helpers
{
    public class RevitHelper : RevitHelperBase
    {
        private const string RevitProcessName = "Revit";

        public RevitHelper(OutputFileAppender outputFileAppender) : base(outputFileAppender)
        {
        }

        /// <summary>
        /// Deletes the tag line and every line up to the next line containing '['. Example: [A],
        /// a=1, [Recent File List], f1, f2, [B] becomes [A], a=1, [B]. Blank lines elsewhere are
        /// kept, unlike the rewrite in RecentFilesHelper. A missing Revit.ini throws from
        /// GetEncoding.
        /// </summary>
        public void RemoveRecentFiles()
        {
            var pathToRevitIni = GetRevitIniFilePath();
            OutputFileAppender.Append("RemoveRecentFiles - Revit.ini path = " + pathToRevitIni);
            var encoding = GetEncoding(pathToRevitIni);
            OutputFileAppender.Append("RemoveRecentFiles - Encoding = " + encoding.EncodingName);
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

            //Return if we did not find recent tag
            if (recentFilesLineIndex == -1)
            {
                return;
            }

            //If there was no tag after recent tag it means recent tag was the last tag (which we ended up removing)
            if (firstNewTag == -1)
            {
                firstNewTag = iniLines.Length;
            }

            var updatedIniLines = iniLines.Where((t, index) => index < recentFilesLineIndex || index >= firstNewTag).ToList();
            
            OutputFileAppender.Append("RemoveRecentFiles - Removing recent files");

            File.WriteAllLines(pathToRevitIni, updatedIniLines, encoding);
        }

        public bool RevitIsRunning()
        {
            // Comparing session ids limits the check to this user's session, so a process run by
            // another logged-on user does not block a switch.
            var currentSessionId = Process.GetCurrentProcess().SessionId;
            var revitProcess = Process.GetProcessesByName(RevitProcessName)
                .FirstOrDefault(x => x.SessionId == currentSessionId);

            return revitProcess != null;
        }
    }
}
