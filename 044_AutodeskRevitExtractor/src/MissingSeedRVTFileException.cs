using System;

namespace Autodesk.RevitExtractor
{
    /// <summary>
    /// The model to extract can't be found.
    /// </summary>
    public class MissingSeedRVTFileException : Exception
    {
        public MissingSeedRVTFileException(string message) : base(message)
        {
        }
    }
}
