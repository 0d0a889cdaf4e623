using System;
using System.Net.Http;

namespace PnIDModeler
{
    // Generic exception for Data base API. Any caller can leverage this exception to handle the web exception cases.
    public class P360WebResponseException : Exception
    {
        public P360WebResponseException(HttpResponseMessage message)
        {
            Response = message;
        }

        public HttpResponseMessage Response { get; set; }
    }
}
