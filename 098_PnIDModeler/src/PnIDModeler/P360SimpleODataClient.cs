/*
 * Builds Simple.OData clients and plain request URIs for the project services. CreateClient roots
 * the client at P360DataAPIRoot and, before each request, adds an Authorization value from
 * CreateSignature and an x-ads-region header defaulting to US. MakeRequestUri joins P360APIRoot,
 * an API path and a query string from BuildQuery.
 */
using System;
using System.Text;
using Simple.OData.Client;
using System.Net.Http;

using System.Collections.Generic;
using System.Net;
using PnIDModeler.Web;

namespace PnIDModeler
{
    public class P360SimpleODataClient
    {
        public static ODataClient CreateClient(string region)
        {
            string absoluteUri = ProjectsService.Instance.P360DataAPIRoot;

            var settings = new ODataClientSettings(new Uri(absoluteUri), null);
            settings.BeforeRequest += delegate (HttpRequestMessage request)
            {
                // GetLeftPart(Path) drops the query and fragment, and the remaining path is
                // unescaped before it is passed to the signature call.
                string uriPath = request.RequestUri.GetLeftPart(UriPartial.Path);
                string signature = AdWebServices.CreateSignature(Uri.UnescapeDataString(uriPath));
                request.Headers.Add("Authorization", signature);

                // Any existing region header is removed first, so the request carries exactly one
                // region value.
                if (request.Headers.TryGetValues(AdWebServices.x_ads_region, out _))
                {
                    request.Headers.Remove(AdWebServices.x_ads_region);
                }
                request.Headers.Add(AdWebServices.x_ads_region, string.IsNullOrEmpty(region) ? AdWebServices.US : region);
            };

            return new ODataClient(settings);

        }

        public static string MakeRequestUri(string api, Dictionary<string, object> pars = null)
        {
            string requestUri = ProjectsService.Instance.P360APIRoot;
            // A root "R" becomes "R/" before the api is appended; a root that already ends in "/"
            // is used as it is.
            if (!requestUri.EndsWith("/")) requestUri += "/";
            requestUri += api;

            string query = BuildQuery(pars);
            if (!string.IsNullOrEmpty(query))
            {
                requestUri = string.Format("{0}?{1}", requestUri, query);
            }
            return requestUri;
        }

        public static string BuildQuery(Dictionary<string, object> pars)
        {
            if (pars == null) return string.Empty;
            StringBuilder q = new StringBuilder(256);
            // Pairs are joined with "&" and no leading separator, values written as their ToString
            // text. For {top: 5, skip: 10} the query is "top=5&skip=10".
            foreach (var item in pars)
            {
                if (item.Key == null) continue;
                if (q.Length > 0)
                {
                    q.Append("&");
                }
                q.Append(string.Format("{0}={1}", item.Key, item.Value.ToString()));
            }
            return q.ToString();
        }
    }
}
