/*
 * Turns a stored cache entry back into an HttpResponseMessage for the pipeline.
 */
using System.Net;
using System.Net.Http;

namespace Autodesk.Http.Caching
{
    public static class HttpResponseCacheEntryExtensions
    {
        public static HttpResponseMessage ToHttpResponseMessage(this HttpResponseCacheEntry entry)
        {
            var res = new HttpResponseMessage
            {
                StatusCode = (HttpStatusCode)entry.StatusCode,
            };

            if (entry.Headers != null)
            {
                foreach (var kvp in entry.Headers)
                {
                    // Unvalidated adds return false instead of throwing, so a header that does not
                    // belong in the response headers is silently skipped.
                    res.Headers.TryAddWithoutValidation(kvp.Key, kvp.Value);
                }
            }

            if (entry.Body == null)
            {
                return res;
            }

            // The entry's stream becomes the content without being copied. Content headers are
            // applied only when there is a body.
            res.Content = new StreamContent(entry.Body);
            if (entry.ContentHeaders == null)
            {
                return res;
            }

            foreach (var kvp in entry.ContentHeaders)
            {
                res.Content.Headers.TryAddWithoutValidation(kvp.Key, kvp.Value);
            }

            return res;
        }
    }
}
