/*
 * Looks up a Cache-Control value by the exact runtime type of the request object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http.Headers;
using Autodesk.Extensions;

namespace Autodesk.Http.Caching
{
    public class
        RequestTypeCacheControlHeaderGenerator : ICacheControlHeaderGenerator
    {
        private readonly IDictionary<Type, CacheControlHeaderValue> _requestTypeMap;

        public RequestTypeCacheControlHeaderGenerator(IDictionary<Type, CacheControlHeaderValue> requestTypeMap)
        {
            Check.IsNotNull(requestTypeMap, nameof(IDictionary));
            _requestTypeMap = requestTypeMap;
        }

        public CacheControlHeaderValue GenerateHeader(IRestClientContext context)
        {
            // The lookup uses GetType, so a subclass of a mapped type does not match. Unmapped
            // types give null, which leaves the response header as it was.
            if (!_requestTypeMap.TryGetValue(context.RequestContext.Request.GetType(), out CacheControlHeaderValue header))
            {
                return null;
            }

            return header;
        }
    }
}
