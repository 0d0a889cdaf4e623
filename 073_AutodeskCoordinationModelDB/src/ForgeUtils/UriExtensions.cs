/*
 * Extension that sets one query-string parameter on a URI while keeping scheme, host, path and the
 * other parameters.
 */
using System;
using System.Linq;
using System.Web;

namespace Autodesk.CoordinationModelDB.ForgeUtils
{
    public static class UriExtensions
    {
        public static Uri AddOrUpdateParameter(this Uri url, string paramName, string paramValue)
        {
            var uriBuilder = new UriBuilder(url);
            var queryParameters = HttpUtility.ParseQueryString(uriBuilder.Query);
            // For an existing key the indexer replaces all its values; a new key is appended, so
            // "?a=1" plus ("b","x") gives "?a=1&b=x".
            if (queryParameters.AllKeys.Contains(paramName))
            {
                queryParameters[paramName] = paramValue;
            }
            else
            {
                queryParameters.Add(paramName, paramValue);
            }

            uriBuilder.Query = queryParameters.ToString();
            return uriBuilder.Uri;
        }
    }
}
