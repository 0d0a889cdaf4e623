/*
 * Chooses a Cache-Control value by matching the request URI against regex patterns, falling back
 * to an optional default policy.
 */
using System.Net.Http.Headers;
using Autodesk.Extensions;

namespace Autodesk.Http.Caching
{
    public class EndpointCacheControlHeaderGenerator : ICacheControlHeaderGenerator
    {
        private readonly IPatternDictionary<CacheControlHeaderPolicy> _policyFactory;

        public EndpointCacheControlHeaderGenerator(IPatternDictionary<CacheControlHeaderPolicy> policyFactory)
        {
            Check.IsNotNull(policyFactory, nameof(policyFactory));
            _policyFactory = policyFactory;
        }

        public CacheControlHeaderPolicy DefaultPolicy { get; set; }

        public CacheControlHeaderValue GenerateHeader(IRestClientContext context)
        {
            CacheControlHeaderPolicy policy = _policyFactory.FindMatch(context.RequestContext.HttpRequest.RequestUri.ToString());
            // If the first matching policy's Method differs from the request's, the code goes
            // straight to the default and tries no other pattern. For example, a GET to a URI
            // whose first match is a POST policy gets DefaultPolicy, or null if none is set.
            if (policy != null && context.RequestContext.HttpRequest.Method == policy.Method)
            {
                return policy.CacheControl;
            }

            if (DefaultPolicy != null)
            {
                return DefaultPolicy.CacheControl;
            }

            return null;
        }
    }
}
