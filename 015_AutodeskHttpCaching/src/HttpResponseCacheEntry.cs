/*
 * Holds one cached HTTP response: status code, headers, content headers, entity tag, optional
 * expiry, a revalidation flag and the body stream, plus the format Version.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.Http.Caching
{
    public class HttpResponseCacheEntry
    {
        public const int Version = 2;

        public Stream Body { get; set; }
        public IDictionary<string, string> ContentHeaders { get; set; }
        public string ETag { get; set; }
        public DateTimeOffset? Expires { get; set; }
        public IDictionary<string, string> Headers { get; set; }
        public int StatusCode { get; set; }
        public bool ValidateWithServer { get; set; }
    }
}
