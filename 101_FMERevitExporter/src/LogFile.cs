/*
 * Keeps one process-wide log writer in a static field; setLogFile creates it, logMessage appends
 * timestamped lines, and FinalizeLogFile flushes and closes it so a later setLogFile can open a
 * new file.
 */
using System;
using System.IO;

namespace FMERevitExporter
{
    
    class LogFile
    {
        private StreamWriter file_;
        /// <summary>
        /// Single shared instance; null means logging is off and logMessage does nothing.
        /// </summary>
        private static LogFile logFile_ = null;
        private LogFile(string path)
        {
            if (path != null)
            {
                // The StreamWriter(string) constructor overwrites any existing file at this path.
                file_ = new StreamWriter(path);
            }
        }

        public static void FinalizeLogFile()
        {
            if (logFile_ != null)
            {
                logFile_.CloseLogFile();
            }
            logFile_ = null;
        }

        private void CloseLogFile()
        {
            if (file_ != null)
            {
                file_.Flush();
                file_.Close();
            }
        }

        public static void setLogFile(string logPath)
        {
            // Calls after the first are ignored until FinalizeLogFile resets the field.
            if (logFile_ == null)
            {
                if (logPath != null)
                { 
                    string logDir = Path.GetDirectoryName(logPath);
                    if (!Directory.Exists(logDir))
                    {
                        Directory.CreateDirectory(logDir);
                    }
                }

                // A null path still creates an instance, but with no writer, so messages are
                // silently dropped.
                logFile_ = new LogFile(logPath);
            }
        }

        public static void logMessage(string msg)
        {
            if (logFile_ != null)
            {
                // Lines look like "yyyy-MM-dd HH:mm:ss|message".
                msg = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "|" + msg;
                logFile_.logMessageHelper(msg);
            }
        }

        private void logMessageHelper(string msg)
        {
            if (file_ != null)
            {
                file_.WriteLine(msg);
            }
        }
    }
}
