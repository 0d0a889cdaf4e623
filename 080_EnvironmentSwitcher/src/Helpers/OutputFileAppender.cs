/*
 * Process-wide log buffer. Lines collect in memory with UTC timestamps and are appended to a text
 * file only when Flush is called. The file lives in OutputFilePath and is named after the assembly
 * that defines this class plus ".output.txt", so the path must be set before Delete or Flush can
 * point at a real folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace EnvironmentSwitcher.Helpers
{
    public sealed class OutputFileAppender
    {
        private readonly StringBuilder _stringBuilder;

        /// <summary>
        /// The empty static constructor makes the type initialize on first access to a static
        /// member rather than at an earlier point the runtime chooses.
        /// </summary>
        static OutputFileAppender()
        {
        }

        private OutputFileAppender()
        {
            this._stringBuilder = new StringBuilder();
        }
        private string _outputFilePath = string.Empty;

        public string OutputFilePath
        {
            get => _outputFilePath;
            // Write-once: after the path becomes non-empty, later values are ignored. Assigning
            // null or empty leaves it open for a later assignment.
            set
            {
                if (string.IsNullOrEmpty(_outputFilePath))
                {
                    _outputFilePath = value;
                }
            }
        }
        public string OutputFileLocation => Path.Combine(OutputFilePath, GetType().Assembly.GetName().Name + ".output.txt");
        public string Text => _stringBuilder.ToString();

        private static readonly OutputFileAppender instance = new OutputFileAppender();

        public static OutputFileAppender Instance => instance;

        public void Append(string text)
        {
            // Each entry is prefixed with the UTC time in round-trip "O" format and ends with a
            // newline.
            _stringBuilder.AppendLine($"[{DateTime.UtcNow:O}] - {text}");
        }

        public void Delete()
        {
            try
            {
                if (File.Exists(OutputFileLocation))
                {
                    File.Delete(OutputFileLocation);
                }
            }
            catch (Exception)
            {
                // We do not want exceptions to crash or interfere with execution of this plug-in.
            }
        }

        /// <summary>
        /// The buffer is cleared only after a successful write, so after a failure the text stays
        /// buffered and is written again with the next Flush.
        /// </summary>
        public void Flush()
        {
            try
            {
                File.AppendAllText(OutputFileLocation, Text);
                _stringBuilder.Clear();
            }
            catch (Exception)
            {
                // We do not want exceptions to crash or interfere with execution of this plug-in.
            }
        }
    }
}
