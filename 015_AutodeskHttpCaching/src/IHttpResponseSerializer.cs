using System.Threading.Tasks;
using Autodesk.Extensions;
using Microsoft.Extensions.Caching.Distributed;

namespace Autodesk.Http.Caching
{
    /// <summary>
    /// Loads and stores response entries under a cache key.
    /// </summary>
    public interface IHttpResponseSerializer
    {
        Task<Maybe<HttpResponseCacheEntry>> GetCacheEntry(string key);
        Task SetCacheEntry(string key, HttpResponseCacheEntry entry, DistributedCacheEntryOptions options);
    }
}
