using System;

namespace Autodesk.RevitExtractor
{
    /// <summary>
    /// The extractor was given arguments it can't run with.
    /// </summary>
    public class InvalidArgumentException : Exception
    {
        public InvalidArgumentException(string message) : base(message)
        {
        }
    }
}
