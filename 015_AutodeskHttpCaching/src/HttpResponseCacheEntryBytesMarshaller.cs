/*
 * Converts a cached response entry to and from a flat byte array, with one MarshalAsync overload
 * for each direction, following the layout in the class summary. Writing copies the whole body
 * into memory first so that its length can go in the fixed-size prefix. Reading uses the counts
 * and length from that prefix to size the dictionaries and to know how many pairs and body bytes
 * to read. A version mismatch ends reading with an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Http.Caching
{
    /// <summary>
    /// Byte layout: version (int32), ValidateWithServer (bool), status (int32), header count,
    /// content-header count and body length (all int32). Then the expiry in Unix seconds (int64, -1
    /// for none), the entity tag (string, empty for none), then key/value string pairs for headers,
    /// then for content headers, then the raw body. Both directions must keep this order.
    /// </summary>
    public class HttpResponseCacheEntryBytesMarshaller : IMarshaller<byte[], HttpResponseCacheEntry>,
        IMarshaller<HttpResponseCacheEntry, byte[]>
    {
        /// <summary>
        /// Reads fields in exactly the order the writing overload emits them; nothing here awaits,
        /// so the returned task is already complete.
        /// </summary>
        public Task<HttpResponseCacheEntry> MarshalAsync(IRestClientContext context, byte[] input, CancellationToken ct)
        {
            using (var inputStream = new MemoryStream(input))
            using (var reader = new BinaryReader(inputStream, Encoding.UTF8))
            {
                int version = reader.ReadInt32();
                // Bytes written under any other Version are rejected instead of being read with a
                // mismatched layout; for example, a stored version of 1 throws here.
                if (version != HttpResponseCacheEntry.Version)
                {
                    throw new InvalidOperationException($"serialized version {version} != HttpResponseCacheEntry.Version {HttpResponseCacheEntry.Version}");
                }

                var entry = new HttpResponseCacheEntry();
                bool validateWithServer = reader.ReadBoolean();
                entry.ValidateWithServer = validateWithServer;

                int statusCode = reader.ReadInt32();
                entry.StatusCode = statusCode;

                int headerCount = reader.ReadInt32();
                entry.Headers = new Dictionary<string, string>(headerCount);

                int contentHeaderCount = reader.ReadInt32();
                entry.ContentHeaders = new Dictionary<string, string>(contentHeaderCount);

                // The body length sits before the expiry and entity tag in the prefix but is only
                // used once all header pairs have been read.
                int bodyLength = reader.ReadInt32();

                long expirySeconds = reader.ReadInt64();
                // -1 marks no expiry, so an entry written without Expires reads back with Expires
                // null.
                if (expirySeconds != -1)
                {
                    entry.Expires = DateTimeOffset.FromUnixTimeSeconds(expirySeconds);
                }

                string eTag = reader.ReadString();
                // An empty tag maps back to null, so an entity tag that was empty when written
                // also reads back as null.
                if (eTag.Length > 0)
                {
                    entry.ETag = eTag;
                }

                for (int i = 0; i < headerCount; i++)
                {
                    string key = reader.ReadString();
                    string value = reader.ReadString();
                    // Assigning through the indexer means a repeated key keeps its last value
                    // instead of throwing.
                    entry.Headers[key] = value;
                }

                for (int i = 0; i < contentHeaderCount; i++)
                {
                    string key = reader.ReadString();
                    string value = reader.ReadString();
                    entry.ContentHeaders[key] = value;
                }

                // With no body, Body stays null rather than becoming an empty stream.
                if (bodyLength == 0)
                {
                    return Task.FromResult(entry);
                }

                byte[] bodyBytes = reader.ReadBytes(bodyLength);
                // The body is wrapped in a fresh stream positioned at zero.
                var bodyStream = new MemoryStream(bodyBytes);
                entry.Body = bodyStream;

                return Task.FromResult(entry);
            }
        }

        /// <summary>
        /// Example: an entry with no headers, no entity tag and no body takes 4+1+4+4+4+4+8+1 = 30
        /// bytes.
        /// </summary>
        public async Task<byte[]> MarshalAsync(IRestClientContext context, HttpResponseCacheEntry input, CancellationToken ct)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                // Missing header dictionaries count as zero, so they write no pairs and read back
                // as empty dictionaries.
                int? headerCount = input.Headers?.Count ?? 0;
                int? contentHeaderCount = input.ContentHeaders?.Count ?? 0;

                // do this before the writes below, since the body stream reader will be advanced
                int bodyLength = 0;
                byte[] bodyArray = null;
                // The source Body is read from its current position to its end and is neither
                // rewound nor disposed here.
                if (input.Body != null)
                {
                    using (var bodyStream = new MemoryStream())
                    {
                        await input.Body.CopyToAsync(bodyStream).ConfigureAwait(false);
                        bodyArray = bodyStream.ToArray();
                        bodyLength = bodyArray.Length;
                    }
                }

                writer.Write(HttpResponseCacheEntry.Version);
                writer.Write(input.ValidateWithServer);
                writer.Write(input.StatusCode);
                writer.Write(headerCount.Value);
                writer.Write(contentHeaderCount.Value);
                writer.Write(bodyLength);
                // Expiry is stored at whole-second precision, so sub-second parts are dropped;
                // 12:00:00.750 reads back as 12:00:00.
                writer.Write(input.Expires?.ToUnixTimeSeconds() ?? -1);
                // An empty string stands for no entity tag; the reader maps it back to null.
                writer.Write(input.ETag ?? string.Empty);

                if (headerCount > 0)
                {
                    // Pairs are written in the dictionary's enumeration order; the reader does not
                    // depend on that order.
                    foreach (KeyValuePair<string, string> kvp in input.Headers)
                    {
                        writer.Write(kvp.Key);
                        writer.Write(kvp.Value);
                    }
                }

                if (contentHeaderCount > 0)
                {
                    foreach (KeyValuePair<string, string> kvp in input.ContentHeaders)
                    {
                        writer.Write(kvp.Key);
                        writer.Write(kvp.Value);
                    }
                }

                if (bodyLength > 0)
                {
                    writer.Write(bodyArray);
                }

                return stream.ToArray();
            }
        }
    }
}
