// Stand-in for the OData client library: where a client sends its queries, and what it does to each request before sending it.
using System;
using System.Net;
using System.Net.Http;

namespace Simple.OData.Client
{
    public class ODataClientSettings
    {
        public ODataClientSettings(Uri baseUri, ICredentials credentials = null)
        {
            BaseUri = baseUri;
            Credentials = credentials;
        }

        public Uri BaseUri { get; set; }

        public ICredentials Credentials { get; set; }

        /// <summary>Called with each request before it is sent (headers, signing).</summary>
        public Action<HttpRequestMessage> BeforeRequest { get; set; }
    }
}
