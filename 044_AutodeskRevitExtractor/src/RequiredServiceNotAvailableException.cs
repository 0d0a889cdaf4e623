using System;

namespace Autodesk.RevitExtractor
{
    /// <summary>
    /// A service the host's engine needs (its database service) is not running.
    /// </summary>
    public class RequiredServiceNotAvailableException : Exception
    {
        public RequiredServiceNotAvailableException(string message) : base(message)
        {
        }

        public static RequiredServiceNotAvailableException FromMessage(string message)
        {
            return new RequiredServiceNotAvailableException(string.IsNullOrEmpty(message) ? "A required service is not available." : message);
        }
    }
}
