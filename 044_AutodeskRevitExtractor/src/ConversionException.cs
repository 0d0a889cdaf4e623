using System;
using Autodesk.ExtractorUtility;

namespace Autodesk.RevitExtractor
{
    /// <summary>
    /// A client failed the conversion, with the error code it reported.
    /// </summary>
    public class ConversionException : Exception
    {
        public ErrorCodes ErrorCode { get; }

        public ConversionException(string message, ErrorCodes errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }
    }
}
