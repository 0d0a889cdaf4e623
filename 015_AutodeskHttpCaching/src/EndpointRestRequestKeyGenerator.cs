/*
 * Picks a key generator by matching the full request URI against regex patterns and delegates to
 * it.
 */
using Autodesk.Extensions;

namespace Autodesk.Http.Caching
{
    public class EndpointRestRequestKeyGenerator : IRestRequestKeyGenerator
    {
        private readonly IPatternDictionary<IRestRequestKeyGenerator> _keyGenerators;

        public EndpointRestRequestKeyGenerator(IPatternDictionary<IRestRequestKeyGenerator> keyGenerators)
        {
            Check.IsNotNull(keyGenerators, nameof(keyGenerators));
            _keyGenerators = keyGenerators;
        }

        public string GenerateKey(IRestClientContext context)
        {
            string endpoint = context.RequestContext.HttpRequest?.RequestUri?.ToString();
            // Throws when the request or its URI is missing. A URI that matches no pattern returns
            // null, which the handlers treat as not cacheable.
            Check.IsNotNullOrWhitespace(endpoint, nameof(endpoint));

            IRestRequestKeyGenerator keyGenerator = _keyGenerators.FindMatch(endpoint);
            if (keyGenerator == null)
            {
                return null;
            }

            return keyGenerator.GenerateKey(context);
        }
    }
}
