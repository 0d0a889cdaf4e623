// Stand-in for the maker's background-services library: a logger that writes each entry as a line of text.
using System;
using System.IO;

namespace Autodesk.Bcg.Diagnostics
{
    public class TextLogger : ILogger
    {
        private readonly TextWriter _writer;

        public TextLogger(TextWriter writer)
        {
            _writer = writer;
        }

        public void Warn(string message) => _writer.WriteLine("WARN " + message);

        public void Error(string message, Exception exception) => _writer.WriteLine("ERROR " + message + " " + exception);
    }
}
