/*
 * Stores and fetches cached response entries in a distributed cache, turning them into bytes with
 * one marshaller and back with the other. Each key is prefixed with the entry format version, so
 * an entry written under a different version is not found rather than read.
 */
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Extensions;
using Microsoft.Extensions.Caching.Distributed;

namespace Autodesk.Http.Caching
{
    public class HttpResponseSerializer : IHttpResponseSerializer
    {
        private readonly IMarshaller<byte[], HttpResponseCacheEntry> _bytesToEntry;
        private readonly IDistributedCache _cache;
        private readonly IMarshaller<HttpResponseCacheEntry, byte[]> _entryToBytes;

        public HttpResponseSerializer(IDistributedCache cache,
                                      IMarshaller<HttpResponseCacheEntry, byte[]> entryToBytes,
                                      IMarshaller<byte[], HttpResponseCacheEntry> bytesToEntry)
        {
            Check.IsNotNull(cache, nameof(IDistributedCache));
            Check.IsNotNull(entryToBytes, nameof(entryToBytes));
            Check.IsNotNull(bytesToEntry, nameof(bytesToEntry));
            _cache = cache;
            _entryToBytes = entryToBytes;
            _bytesToEntry = bytesToEntry;
        }

        public async Task<Maybe<HttpResponseCacheEntry>> GetCacheEntry(string key)
        {
            var cachedEntryBytes = await _cache.GetAsync(GetVersionedKey(key)).ConfigureAwait(false);
            // A cache miss gives null bytes and becomes an empty Maybe.
            if (cachedEntryBytes == null)
            {
                return Maybe.Empty<HttpResponseCacheEntry>();
            }

            // Passes no client context and no cancellation token; the returned entry converts
            // implicitly into the Maybe result.
            return await _bytesToEntry.MarshalAsync(null, cachedEntryBytes, CancellationToken.None).ConfigureAwait(false);
        }

        public async Task SetCacheEntry(string key, HttpResponseCacheEntry entry,
            DistributedCacheEntryOptions options)
        {
            var bytes = await _entryToBytes.MarshalAsync(null, entry, CancellationToken.None).ConfigureAwait(false);
            await _cache.SetAsync(GetVersionedKey(key), bytes, options).ConfigureAwait(false);
        }

        private static string GetVersionedKey(string key)
        {
            // Version 2 with key "abc" gives "2:abc".
            return $"{HttpResponseCacheEntry.Version}:{key}";
        }
    }
}
