/*
 * Chooses a key generator by the exact runtime type of the request object and delegates to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Extensions;

namespace Autodesk.Http.Caching
{
    public class RequestTypeRestRequestKeyGenerator : IRestRequestKeyGenerator
    {
        private readonly IDictionary<Type, IRestRequestKeyGenerator> _requestTypeMap;

        public RequestTypeRestRequestKeyGenerator(IDictionary<Type, IRestRequestKeyGenerator> requestTypeMap)
        {
            Check.IsNotNull(requestTypeMap, nameof(IDictionary));
            _requestTypeMap = requestTypeMap;
        }

        public string GenerateKey(IRestClientContext context)
        {
            // Unmapped types, and types mapped to a null generator, produce a null key, which opts
            // the request out of caching and coalescing.
            if (!_requestTypeMap.TryGetValue(context.RequestContext.Request.GetType(), out IRestRequestKeyGenerator generator))
            {
                return null;
            }

            return generator?.GenerateKey(context);
        }
    }
}
