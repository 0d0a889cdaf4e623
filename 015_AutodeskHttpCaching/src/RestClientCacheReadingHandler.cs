/*
 * Serves responses from the distributed cache ahead of the network. A key from the injected
 * generator selects a stored entry. A fresh entry becomes the response without any further call
 * down the pipeline. An expired or flagged entry is revalidated with If-None-Match and reused when
 * the server answers 304. Outcomes are reported through the four events.
 */
using System;
using System.Net;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Extensions;
using Autodesk.Http.Pipeline;

namespace Autodesk.Http.Caching
{
    public class RestClientCacheReadingHandler : RestClientPipelineDelegatingHandler
    {
        private readonly IHttpResponseSerializer _serializer;
        private readonly IRestRequestKeyGenerator _keyGenerator;

        public event EventHandler<CacheEventArgs> CacheHit;
        public event EventHandler<CacheEventArgs> CacheMiss;
        public event EventHandler<CacheEventArgs> NotModified;
        public event EventHandler<CacheEventArgs> Modified;

        public RestClientCacheReadingHandler(IHttpResponseSerializer serializer, IRestRequestKeyGenerator keyGenerator)
        {
            Check.IsNotNull(serializer, nameof(IHttpResponseSerializer));
            Check.IsNotNull(keyGenerator, nameof(IRestRequestKeyGenerator));
            _serializer = serializer;
            _keyGenerator = keyGenerator;
        }

        public override async Task InvokeAsync(IRestClientContext context, CancellationToken cancellationToken)
        {
            string key = _keyGenerator.GenerateKey(context);
            // Requests without a key bypass the cache and raise no event.
            if (string.IsNullOrWhiteSpace(key))
            {
                await base.InvokeAsync(context, cancellationToken).ConfigureAwait(false);
                return;
            }

            Maybe<HttpResponseCacheEntry> entryOption = await GetHttpResponseCacheEntry(key).ConfigureAwait(false);
            if (entryOption.HasNoValue)
            {
                CacheMiss.Multicast(this, new CacheEventArgs {Context = context});
                await base.InvokeAsync(context, cancellationToken).ConfigureAwait(false);
                return;
            }

            HttpResponseCacheEntry entry = entryOption.Value;
            if (ValidateWithServer(entry))
            {
                // Without an ETag the request goes out unconditional, so the server returns a full
                // response.
                if (entry.ETag != null)
                {
                    context.RequestContext.HttpRequest.Headers.IfNoneMatch.Add(EntityTagHeaderValue.Parse(entry.ETag));
                }

                await base.InvokeAsync(context, cancellationToken).ConfigureAwait(false);

                // A 304 means the stored body is still current, so the cached entry becomes the
                // response.
                if (context.ResponseContext.HttpResponse.StatusCode == HttpStatusCode.NotModified)
                {
                    bool wasResponseSet =
                        await TrySetCachedResponseOnContextAsync(entry, context, cancellationToken).ConfigureAwait(false);
                    if (wasResponseSet)
                    {
                        NotModified.Multicast(this, new CacheEventArgs {Context = context});
                        return;
                    }
                    
                    CacheMiss.Multicast(this, new CacheEventArgs {Context = context});
                    // If the cached entry could not be turned into a response, the conditional
                    // header is removed and the request is sent again so the server returns a full
                    // body. The 304 response is disposed first.
                    context.RequestContext.HttpRequest.Headers.IfNoneMatch.Clear();
                    context.ResponseContext.HttpResponse.Dispose();
                    await base.InvokeAsync(context, cancellationToken).ConfigureAwait(false);
                    return;
                }

                // Any other status after a conditional request means the resource changed, and the
                // server's response stays on the context.
                if (entry.ETag != null)
                {
                    Modified.Multicast(this, new CacheEventArgs {Context = context});
                    return;
                }

                // An unconditional revalidation is reported as a miss, again keeping the server's
                // response.
                CacheMiss.Multicast(this, new CacheEventArgs {Context = context});
                return;
            }

            // A fresh entry is served without any downstream call.
            bool wasCached = await TrySetCachedResponseOnContextAsync(entry, context, cancellationToken).ConfigureAwait(false);

            if (wasCached)
            {
                CacheHit.Multicast(this, new CacheEventArgs {Context = context});
                return;
            }

            CacheMiss.Multicast(this, new CacheEventArgs {Context = context});
            await base.InvokeAsync(context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the response message, sets it on the context, then runs the context's response
        /// marshaller to fill the typed Response. Returns true only when both end up non-null.
        /// </summary>
        protected virtual async Task<bool> TrySetCachedResponseOnContextAsync(HttpResponseCacheEntry entry, IRestClientContext context, CancellationToken ct)
        {
            // The exception filter disposes and clears HttpResponse, then returns false. The
            // exception is therefore not caught and still reaches the caller, with the context
            // already cleaned up.
            try
            {
                var cachedResponse = entry.ToHttpResponseMessage();
                
                context.ResponseContext.HttpResponse = cachedResponse;
                context.ResponseContext.Response = await context.ResponseContext.Marshaller.MarshalAsync(context,
                    context.ResponseContext.HttpResponse,ct).ConfigureAwait(false);

                return context.ResponseContext.HttpResponse != null && context.ResponseContext.Response != null;
            }
            catch (Exception) when (CleanupResponse(context))
            {
                // noop
            }
            return false;
        }

        private bool CleanupResponse(IRestClientContext context)
        {
            context.ResponseContext.HttpResponse?.Dispose();
            context.ResponseContext.HttpResponse = null;
            return false;
        }

        /// <summary>
        /// An entry whose Expires is in the past is revalidated even when the flag is false. For
        /// example, an entry that expired a minute ago is revalidated whatever ValidateWithServer
        /// holds. Otherwise the stored flag decides.
        /// </summary>
        protected virtual bool ValidateWithServer(HttpResponseCacheEntry entry)
        {
            if (entry.Expires != null && DateTimeOffset.UtcNow > entry.Expires)
            {
                return true;
            }

            return entry.ValidateWithServer;
        }

        /// <summary>
        /// Any failure to read or deserialize, such as a version mismatch, is swallowed and treated
        /// as a miss.
        /// </summary>
        private async Task<Maybe<HttpResponseCacheEntry>> GetHttpResponseCacheEntry(string key)
        {
            Check.IsNotNullOrWhitespace(key, nameof(key));

            try
            {
                return await _serializer.GetCacheEntry(key).ConfigureAwait(false);
            }
            catch
            {
                return Maybe.Empty<HttpResponseCacheEntry>();
            }
        }
    }
}
