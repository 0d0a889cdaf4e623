/*
 * Carries the request context to handlers of the cache reading events.
 */
using System;
namespace Autodesk.Http.Caching
{
    public class CacheEventArgs : EventArgs 
    {
        public IRestClientContext Context { get; set; }
    }
}
