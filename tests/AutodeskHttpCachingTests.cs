using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Extensions;
using Autodesk.Http;
using Autodesk.Http.Caching;
using Autodesk.Http.Pipeline;
using Microsoft.Extensions.Caching.Distributed;
using System.Collections.Concurrent;
using Xunit;

namespace Tests
{
    public class AutodeskHttpCachingTests
    {
        /// <summary>The caller's key: method and URL.</summary>
        private class MethodAndUrlKey : IRestRequestKeyGenerator
        {
            public string GenerateKey(IRestClientContext context) => $"{context.RequestContext.HttpRequest.Method} {context.RequestContext.HttpRequest.RequestUri}";
        }

        /// <summary>
        /// Carries nothing of its own; the request-type generators look it up only by its type.
        /// </summary>
        private class ItemRequest : IRestRequest
        {
            public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>();
            public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        }
        /// <summary>
        /// Derived but not registered: the lookups match the exact type, so it finds neither a key
        /// nor a header.
        /// </summary>
        private class SpecialItemRequest : ItemRequest { }

        /// <summary>
        /// Only URLs matching "/items/" get a key; any other request passes through with no key.
        /// </summary>
        private static readonly IRestRequestKeyGenerator ItemKeys = new EndpointRestRequestKeyGenerator(
            new PatternDictionary<IRestRequestKeyGenerator> { ["/items/"] = new MethodAndUrlKey() });

        private static RestClientPipeline Pipeline(RestTestServer server, RestClientPipelineDelegatingHandler handler)
        {
            var pipeline = new RestClientPipeline(server);
            pipeline.AddHandlerLast(handler);
            return pipeline;
        }

        private static async Task<string> Body(IRestClientContext context) => await context.ResponseContext.HttpResponse.Content.ReadAsStringAsync();

        /// <summary>The caller's distributed cache, in memory.</summary>
        private class MemoryStore : IDistributedCache
        {
            /// <summary>
            /// Set ignores the entry options, so nothing here expires on its own, and Get answers
            /// null for an absent key.
            /// </summary>
            private readonly ConcurrentDictionary<string, byte[]> m_entries = new ConcurrentDictionary<string, byte[]>();

            public byte[] Get(string key) => m_entries.TryGetValue(key, out var value) ? value : null;
            public Task<byte[]> GetAsync(string key, CancellationToken token = default) => Task.FromResult(Get(key));
            public void Set(string key, byte[] value, DistributedCacheEntryOptions options) => m_entries[key] = value;
            public Task SetAsync(string key, byte[] value, DistributedCacheEntryOptions options, CancellationToken token = default) { Set(key, value, options); return Task.CompletedTask; }
            public void Refresh(string key) { }
            public Task RefreshAsync(string key, CancellationToken token = default) => Task.CompletedTask;
            public void Remove(string key) => m_entries.TryRemove(key, out _);
            public Task RemoveAsync(string key, CancellationToken token = default) { Remove(key); return Task.CompletedTask; }
        }

        /// <summary>
        /// Groups the store, the serializer over it, and the events the reader raises, in the order
        /// they are raised.
        /// </summary>
        private class Cache
        {
            public readonly MemoryStore Store = new MemoryStore();
            public readonly HttpResponseSerializer Serializer;
            public readonly List<string> Events = new List<string>();
            /// <summary>
            /// When set, the reader uses this serializer instead of Serializer. It is read when
            /// Reader is called, so it must be set before that call.
            /// </summary>
            public IHttpResponseSerializer Reading;

            public Cache()
            {
                var marshaller = new HttpResponseCacheEntryBytesMarshaller();
                // The one marshaller object fills both of the serializer's marshaller parameters.
                Serializer = new HttpResponseSerializer(Store, marshaller, marshaller);
            }

            /// <summary>
            /// The ETag goes in both as the entry's field and as a header. The options are empty,
            /// and the store ignores them anyway.
            /// </summary>
            public Task Put(string path, string body, string etag, DateTimeOffset? expires) => Serializer.SetCacheEntry("GET http://localhost" + path, new HttpResponseCacheEntry
            {
                StatusCode = 200, ETag = etag, Expires = expires, Body = new MemoryStream(Encoding.UTF8.GetBytes(body)),
                Headers = new Dictionary<string, string> { ["ETag"] = etag }, ContentHeaders = new Dictionary<string, string> { ["Content-Type"] = "text/plain" },
            }, new DistributedCacheEntryOptions());

            public RestClientCacheReadingHandler Reader(IRestRequestKeyGenerator keys)
            {
                var reader = new RestClientCacheReadingHandler(Reading ?? Serializer, keys);
                reader.CacheHit += (s, e) => Events.Add("hit");
                reader.CacheMiss += (s, e) => Events.Add("miss");
                reader.NotModified += (s, e) => Events.Add("not modified");
                reader.Modified += (s, e) => Events.Add("modified");
                return reader;
            }
        }

        [Fact]
        public async Task ConcurrentIdenticalCallsAreMergedIntoOne()
        {
            // Gate holds the server's answers until it is set, which keeps both /items/4 calls in
            // flight together.
            var server = new RestTestServer { Gate = new TaskCompletionSource<bool>() };
            var handler = new CallCoalescingHandler(ItemKeys);
            var coalesced = 0;
            handler.CallCoalesced += (s, e) => coalesced++;
            var pipeline = Pipeline(server, handler);
            // Each call reaches the handler before the next one starts.
            pipeline.Options.YieldPerHandler = false;

            var calls = new[] { pipeline.SendAsync(RestTestServer.Call("/items/4")), pipeline.SendAsync(RestTestServer.Call("/items/4")) };
            // Not an item: no key, so it is not merged.
            var other = pipeline.SendAsync(RestTestServer.Call("/other"));
            server.Gate.SetResult(true);
            await other;
            foreach (var context in await Task.WhenAll(calls))
            {
                Assert.Equal("item 4", await Body(context));
                Assert.Equal("\"v1\"", context.ResponseContext.HttpResponse.Headers.ETag.Tag);
            }
            // Two server calls: one for the merged pair and one for /other. CallCoalesced fired
            // once for the pair.
            Assert.Equal(2, server.Calls);
            Assert.Equal(1, coalesced);
            // Once done, the next call goes to the server again.
            await pipeline.SendAsync(RestTestServer.Call("/items/4"));
            Assert.Equal(3, server.Calls);
        }

        [Fact]
        public async Task AFreshCachedResponseIsServedWithoutTheServer()
        {
            var cache = new Cache();
            // Expires in an hour, so the entry is fresh and is served as it is.
            await cache.Put("/items/1", "cached item 1", "\"v1\"", DateTimeOffset.UtcNow.AddHours(1));
            var server = new RestTestServer();
            var context = await Pipeline(server, cache.Reader(ItemKeys)).SendAsync(RestTestServer.Call("/items/1"));

            Assert.Equal("cached item 1", await Body(context));
            // Both the raw HTTP content and the typed RestResponse carry the cached body, and the
            // stored Content-Type header comes back too.
            Assert.Equal("cached item 1", ((RestResponse)context.ResponseContext.Response).Content);
            Assert.Equal("text/plain", context.ResponseContext.HttpResponse.Content.Headers.ContentType.MediaType);
            // The server was never called, and the reader raised only CacheHit.
            Assert.Equal(0, server.Calls);
            Assert.Equal(new[] { "hit" }, cache.Events);
        }

        /// <summary>A caller's serializer that keeps the entries themselves, ETag included.</summary>
        private class KeptEntries : Dictionary<string, HttpResponseCacheEntry>, IHttpResponseSerializer
        {
            public Task<Maybe<HttpResponseCacheEntry>> GetCacheEntry(string key) => Task.FromResult(TryGetValue(key, out var entry) ? entry : Maybe.Empty<HttpResponseCacheEntry>());
            public Task SetCacheEntry(string key, HttpResponseCacheEntry entry, DistributedCacheEntryOptions options) { this[key] = entry; return Task.CompletedTask; }
        }

        [Fact]
        public async Task StaleEntriesAreRevalidatedWithTheServer()
        {
            var cache = new Cache();
            var expired = DateTimeOffset.UtcNow.AddHours(-1);
            await cache.Put("/items/1", "cached item 1", "\"v1\"", expired);
            var server = new RestTestServer();
            // The bytes layout keeps the ETag: the stale entry is asked for with it, and the server's 304 serves the cached body.
            var revalidated = await Pipeline(server, cache.Reader(ItemKeys)).SendAsync(RestTestServer.Call("/items/1"));
            // The first request the server saw carried the cached tag in If-None-Match.
            Assert.Equal("\"v1\"", server.Requests[0].Headers.IfNoneMatch.Single().Tag);
            Assert.Equal("cached item 1", await Body(revalidated));

            var kept = new KeptEntries();
            foreach (var (item, etag) in new[] { ("1", "\"v1\""), ("2", "\"v0\"") })
            {
                // Both entries expired an hour ago. Item 1 has the tag the server still answers
                // with, and item 2 an older one; KeptEntries ignores the null options.
                await kept.SetCacheEntry("GET http://localhost/items/" + item, new HttpResponseCacheEntry
                {
                    StatusCode = 200, ETag = etag, Expires = expired, Body = new MemoryStream(Encoding.UTF8.GetBytes("cached item " + item)),
                }, null);
            }
            cache.Reading = kept;
            var pipeline = Pipeline(server, cache.Reader(ItemKeys));
            // Same version on the server: 304, and the cached body is served.
            var notModified = await pipeline.SendAsync(RestTestServer.Call("/items/1"));
            Assert.Equal("\"v1\"", server.Requests[1].Headers.IfNoneMatch.Single().Tag);
            Assert.Equal("cached item 1", await Body(notModified));
            // A newer version on the server: its answer is kept.
            var modified = await pipeline.SendAsync(RestTestServer.Call("/items/2"));
            // The older tag no longer matches, so the server's full body comes back and the reader
            // raises Modified.
            Assert.Equal("item 2", await Body(modified));
            // Not cacheable at all.
            await pipeline.SendAsync(RestTestServer.Call("/other"));

            // The first "not modified" comes from the earlier pipeline on the same Cache, and
            // /other raises nothing. The four server calls are two revalidations of item 1, one
            // for item 2 and one for /other.
            Assert.Equal(new[] { "not modified", "not modified", "modified" }, cache.Events);
            Assert.Equal(4, server.Calls);
        }

        [Fact]
        public async Task AnEntryThatCannotBeReadIsAMiss()
        {
            var cache = new Cache();
            // The serializer keeps entries under the version-prefixed key; an entry of another layout version can't be read.
            var bytes = await new HttpResponseCacheEntryBytesMarshaller().MarshalAsync(null, new HttpResponseCacheEntry { StatusCode = 200 }, CancellationToken.None);
            // An entry with only its status code set marshals to 30 bytes.
            Assert.Equal(30, bytes.Length);
            bytes[0] = 1;
            // Written straight into the store, past the serializer, under the key the serializer
            // reads for /items/5, so the reader meets the altered bytes.
            await cache.Store.SetAsync("2:GET http://localhost/items/5", bytes, new DistributedCacheEntryOptions());
            // Changing the first byte makes the bytes unreadable: unmarshalling throws.
            await Assert.ThrowsAsync<InvalidOperationException>(() => new HttpResponseCacheEntryBytesMarshaller().MarshalAsync(null, bytes, CancellationToken.None));

            var context = await Pipeline(new RestTestServer(), cache.Reader(ItemKeys)).SendAsync(RestTestServer.Call("/items/5"));
            Assert.Equal("item 5", await Body(context));
            // The failed read counts as a miss, and the request goes on to the server.
            Assert.Equal(new[] { "miss" }, cache.Events);
        }

        [Fact]
        public async Task EntriesKeepTheirFieldsThroughTheCache()
        {
            var cache = new Cache();
            var expires = new DateTimeOffset(2030, 1, 2, 3, 4, 5, 600, TimeSpan.Zero);
            await cache.Put("/items/1", "body", "\"v9\"", expires);
            var entry = (await cache.Serializer.GetCacheEntry("GET http://localhost/items/1")).Value;

            Assert.Equal(200, entry.StatusCode);
            Assert.Equal("\"v9\"", entry.Headers["ETag"]);
            Assert.Equal("text/plain", entry.ContentHeaders["Content-Type"]);
            // Whole seconds only.
            Assert.Equal(expires.AddMilliseconds(-600), entry.Expires);
            Assert.Equal("body", new StreamReader(entry.Body).ReadToEnd());
            // A key that was never written reads as an empty Maybe, not an error.
            Assert.True((await cache.Serializer.GetCacheEntry("GET http://localhost/items/2")).HasNoValue);
        }

        [Fact]
        public async Task CacheControlIsSetOnSuccessfulResponsesByEndpointAndMethod()
        {
            var fiveMinutes = new CacheControlHeaderValue { MaxAge = TimeSpan.FromMinutes(5) };
            var generator = new EndpointCacheControlHeaderGenerator(new PatternDictionary<CacheControlHeaderPolicy>
            {
                ["/items/"] = new CacheControlHeaderPolicy { CacheControl = fiveMinutes },
            })
            {
                // Applies where no endpoint policy does; the POST below to a matched endpoint gets
                // it.
                DefaultPolicy = new CacheControlHeaderPolicy { CacheControl = new CacheControlHeaderValue { NoStore = true } },
            };
            var pipeline = Pipeline(new RestTestServer(), new CacheControlHeaderHandler(generator));

            var get = await pipeline.SendAsync(RestTestServer.Call("/items/1"));
            // A successful GET under /items/ gets the five-minute max-age.
            Assert.Equal(TimeSpan.FromMinutes(5), get.ResponseContext.HttpResponse.Headers.CacheControl.MaxAge);
            // Another method on the same endpoint takes the default policy.
            var post = await pipeline.SendAsync(RestTestServer.Call("/items/1", HttpMethod.Post));
            Assert.True(post.ResponseContext.HttpResponse.Headers.CacheControl.NoStore);
            // A failed response keeps the server's header.
            var missing = await pipeline.SendAsync(RestTestServer.Call("/other"));
            // The /other response failed, so the handler left the server's no-cache header and
            // added no no-store.
            Assert.True(missing.ResponseContext.HttpResponse.Headers.CacheControl.NoCache);
            Assert.False(missing.ResponseContext.HttpResponse.Headers.CacheControl.NoStore);
        }

        [Fact]
        public async Task RequestTypesChooseKeysAndHeadersByTheirExactType()
        {
            var keys = new RequestTypeRestRequestKeyGenerator(new Dictionary<Type, IRestRequestKeyGenerator> { [typeof(ItemRequest)] = new MethodAndUrlKey() });
            var headers = new RequestTypeCacheControlHeaderGenerator(new Dictionary<Type, CacheControlHeaderValue> { [typeof(ItemRequest)] = new CacheControlHeaderValue { Private = true } });
            var cache = new Cache();
            // The entry has a null expiry and is still served as a hit below.
            await cache.Put("/items/1", "cached item 1", "\"v1\"", null);
            var server = new RestTestServer();
            var pipeline = Pipeline(server, cache.Reader(keys));
            pipeline.AddHandlerLast(new CacheControlHeaderHandler(headers));

            var item = await pipeline.SendAsync(RestTestServer.Call("/items/1", request: new ItemRequest()));
            Assert.Equal("cached item 1", await Body(item));
            // A subclass has no key of its own, so it bypasses the cache, and gets no header either.
            var special = await pipeline.SendAsync(RestTestServer.Call("/items/1", request: new SpecialItemRequest()));
            Assert.Equal("item 1", await Body(special));
            Assert.False(special.ResponseContext.HttpResponse.Headers.CacheControl.Private);
            // ItemRequest gets the Private header on a response from the server too, not only on a
            // cached one.
            Assert.True((await pipeline.SendAsync(RestTestServer.Call("/items/2", request: new ItemRequest()))).ResponseContext.HttpResponse.Headers.CacheControl.Private);
            // The events are the hit for item 1 and a miss for /items/2, which has a key but no
            // entry. SpecialItemRequest raised none, having no key.
            Assert.Equal(new[] { "hit", "miss" }, cache.Events);
        }
    }
}
