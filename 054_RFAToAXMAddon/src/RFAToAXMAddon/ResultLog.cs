/*
 * Collects one line for each family in memory, in the order reported, and counts the failures so
 * hasFailure can give the outcome. Nothing is written to disk until Save.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RFAToAXMAddon
{
    /// <summary>
    /// The outcome of each family of one conversion, saved as a text file in the content library.
    /// </summary>
    public class ResultLog
    {
        private readonly string familyLibraryPath_;
        private readonly string contentLibraryPath_;
        private readonly List<string> lines_ = new List<string>();
        private int failures_;

        public ResultLog(string familyLibraryPath, string contentLibraryPath)
        {
            familyLibraryPath_ = familyLibraryPath;
            contentLibraryPath_ = contentLibraryPath;
        }

        public void addSuccess(string familyPath, string contentPath) => lines_.Add("Converted: " + familyPath + " -> " + contentPath);

        /// <summary>
        /// Each failure raises the count as well as adding a line, so a cancelled file counts as a
        /// failure too.
        /// </summary>
        public void addFailure(string familyPath, string reason)
        {
            failures_++;
            lines_.Add("Failed: " + familyPath + ": " + reason);
        }

        public bool hasFailure() => failures_ > 0;

        public string getPath() => Path.Combine(contentLibraryPath_, "RFAToAXMAddon.log.txt");

        public void Save()
        {
            // Creates the content library first, since the log is written there and the folder may
            // not exist yet.
            Directory.CreateDirectory(contentLibraryPath_);
            var header = new[] { "Family library: " + familyLibraryPath_, "Content library: " + contentLibraryPath_, "Time: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
            // WriteAllLines replaces any log from an earlier run in the same content library; the
            // family lines are then appended after the three header lines.
            File.WriteAllLines(getPath(), header);
            File.AppendAllLines(getPath(), lines_);
        }
    }
}
