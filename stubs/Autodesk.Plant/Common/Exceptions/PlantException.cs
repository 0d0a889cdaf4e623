// Stand-in for the maker's plant cloud client libraries: a call that a plant service refused: its HTTP status and the
// service's own error code (the answer's "code").
using System;
using System.Net;

namespace Autodesk.Plant.Common.Exceptions
{
    public class PlantException : Exception
    {
        public PlantException(HttpStatusCode majorError, PlantErrorCode internalError, string message)
            : base(message)
        {
            MajorError = majorError;
            InternalError = internalError;
        }

        public HttpStatusCode MajorError { get; }

        public PlantErrorCode InternalError { get; }
    }
}
