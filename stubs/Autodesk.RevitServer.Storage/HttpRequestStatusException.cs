// Stand-in for the model server's data storage library: a download answered with a status other than success.
using System;
using System.Net;

namespace Autodesk.RevitServer.Storage
{
    public class HttpRequestStatusException : Exception
    {
        public HttpRequestStatusException(HttpStatusCode statusCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }
}
