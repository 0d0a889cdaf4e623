// Stand-in for the maker's REST client library: the options that every service client of the maker's client
// libraries is configured with (its REST options, its circuit breaker and its retries of failed calls).
using Autodesk.Http.CircuitBreaker;

namespace Autodesk.Http
{
    public class RestServiceOptions
    {
        public RestClientOptions RestClientOptions { get; set; }
        public CircuitBreakerOptions CircuitBreaker { get; set; }

        /// <summary>How often a call that the server answered 429 or 5xx is sent again.</summary>
        public int Retries { get; set; }

        /// <summary>When set, a retry waits as long as the server's Retry-After header asks.</summary>
        public bool RetryAfter { get; set; }
    }
}
