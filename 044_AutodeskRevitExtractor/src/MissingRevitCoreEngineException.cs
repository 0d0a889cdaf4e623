using System;

namespace Autodesk.RevitExtractor
{
    /// <summary>
    /// The host's core engine can't be found.
    /// </summary>
    public class MissingRevitCoreEngineException : Exception
    {
        public MissingRevitCoreEngineException(string message) : base(message)
        {
        }
    }
}
