/*
 * Exposes the response and checksum header held by an IHttpClientWrapper by delegating both calls
 * to it, so each call reads whatever that wrapper holds at the moment of the call.
 */
using System;
using System.Net.Http;

namespace Autodesk.Revit.Config.Client
{
    internal class HttpResponseWrapper
    {
        private readonly IHttpClientWrapper mHttpClientWrapper;

        //ctor
        public HttpResponseWrapper(IHttpClientWrapper httpClientWrapper)
        {
            mHttpClientWrapper = httpClientWrapper ?? throw new ArgumentNullException(nameof(httpClientWrapper));
        }

        public HttpResponseMessage GetHttpResponse()
        {
            return mHttpClientWrapper.HttpResult;
        }

        public string GetCheckSumHeader()
        {
            return mHttpClientWrapper.GetCheckSumHeader();
        }
    }
}
