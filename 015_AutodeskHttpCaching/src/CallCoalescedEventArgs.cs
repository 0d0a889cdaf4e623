/*
 * Carries the context of a caller whose request joined an identical call already in flight.
 */
namespace Autodesk.Http.Caching
{
    public class CallCoalescedEventArgs
    {
        public IRestClientContext Context { get; set; }
    }
}
