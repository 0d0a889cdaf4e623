/*
 * Wraps an HttpClient behind IHttpClientWrapper so a request and the checksum header of its
 * response are reached through one object. GetAsync passes straight to the client and does not
 * store its response, so the caller must assign HttpResult before GetCheckSumHeader reads from it.
 * Dispose releases both the stored response and the client.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Autodesk.Revit.Config.Client
{
    internal class HttpClientWrapper : IHttpClientWrapper
    {
        private readonly HttpClient mhttpClient;

        public HttpClientWrapper(HttpClient httpClient)
        {
            mhttpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        }
        public Task<HttpResponseMessage> GetAsync(Uri requestUri)
        {
            return mhttpClient.GetAsync(requestUri);
        }

        public string GetCheckSumHeader()
        {
            // GetValues throws when the header is absent, and a null HttpResult throws too; when
            // the header carries several values, only the first is returned.
            return HttpResult.Headers.GetValues(AwsEnvironment.ChecksumHeader).First();
        }

        public HttpResponseMessage HttpResult { get; set; }

        #region IDisposable Support

        //Check to see if Dispose has already been called
        private bool disposedValue;

        //Protected implementation of Dispose pattern
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue && disposing)
            {
                HttpResult?.Dispose();
                mhttpClient?.Dispose();
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
