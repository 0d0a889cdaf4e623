// Stand-in for the maker's REST client library: thrown for a response whose status is a failure.
using System;
using System.Net;
using System.Net.Http;

namespace Autodesk.Http
{
    public class HttpResponseException : Exception
    {
        public HttpResponseException(HttpStatusCode statusCode)
            : base($"The service answered {(int)statusCode} ({statusCode}).")
        {
            Response = new HttpResponseMessage(statusCode);
        }

        public HttpResponseException(HttpStatusCode statusCode, string message)
            : base(message)
        {
            Response = new HttpResponseMessage(statusCode);
        }

        public HttpResponseMessage Response { get; }
    }
}
