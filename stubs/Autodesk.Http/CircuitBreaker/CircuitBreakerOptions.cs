// Stand-in for the maker's REST client library: the circuit breaker of a client; null turns it off, and no
// client here sets one.
namespace Autodesk.Http.CircuitBreaker
{
    public class CircuitBreakerOptions
    {
    }
}
