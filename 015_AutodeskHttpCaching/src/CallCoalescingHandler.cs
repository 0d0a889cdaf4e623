/*
 * Merges concurrent requests that share a key into one downstream call and gives each waiter its
 * own copy of the result. A process-wide dictionary maps each key to a lazily started task. The
 * first caller to read that task runs the pipeline, buffers the body into a byte array and
 * rebuilds the response. The entry is removed as soon as the call ends. Callers arriving meanwhile
 * await the same task, raise CallCoalesced, and get a fresh message built from the shared bytes.
 * Requests with a blank key pass straight through.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Extensions;
using Autodesk.Http.Pipeline;
using Nito.AsyncEx;

namespace Autodesk.Http.Caching
{
    public class CallCoalescingHandler : RestClientPipelineDelegatingHandler
    {
        private readonly IRestRequestKeyGenerator _keyGenerator;

        public event EventHandler<CallCoalescedEventArgs> CallCoalesced;

        public CallCoalescingHandler(IRestRequestKeyGenerator keyGenerator)
        {
            Check.IsNotNull(keyGenerator, nameof(IRestRequestKeyGenerator));
            _keyGenerator = keyGenerator;
        }

        /// <summary>
        /// Static, so every handler instance in the process shares one key space. An entry lives
        /// only while its call is in flight.
        /// </summary>
        private static readonly ConcurrentDictionary<string, AsyncLazy<Tuple<Maybe<byte[]>, HttpResponseMessage>>> ActiveTaskTracker =
            new ConcurrentDictionary<string, AsyncLazy<Tuple<Maybe<byte[]>, HttpResponseMessage>>>();

        public override async Task InvokeAsync(IRestClientContext context, CancellationToken cancellationToken)
        {
            string key = _keyGenerator.GenerateKey(context);

            // A null or whitespace key opts the request out of coalescing.
            if (string.IsNullOrWhiteSpace(key))
            {
                await base.InvokeAsync(context, cancellationToken).ConfigureAwait(false);
                return;
            }

            // If GetOrAdd races, the factory may build extra AsyncLazy objects, but only the
            // stored one ever starts, because AsyncLazy runs its delegate on first Task access.
            // The delegate captures the winning caller's context, so only that request is actually
            // sent.
            AsyncLazy<Tuple<Maybe<byte[]>, HttpResponseMessage>> lazyActiveTask = ActiveTaskTracker.GetOrAdd(key, str =>
                new AsyncLazy<Tuple<Maybe<byte[]>, HttpResponseMessage>>(async () =>
                {
                    // The shared call ignores every caller's token, so one caller cancelling
                    // cannot abort the response the others are waiting for.
                    try
                    {
                        // After the task is done, remove the task from the active request tracker
                        // so that subsequent request for a new copy of the resource is requested.
                        await base.InvokeAsync(context, CancellationToken.None).ConfigureAwait(false);
                        using (HttpResponseMessage response = context.ResponseContext.HttpResponse)
                        {
                            Maybe<byte[]> contents = Maybe.Empty<byte[]>();
                            HttpResponseMessage copy;

                            // A response without content yields an empty Maybe and a copy with no
                            // Content.
                            if (response.Content != null)
                            {
                                byte[] responseByteArray = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                                contents = responseByteArray;
                            }

                            copy = CopyHttpResponseMessage(response, contents);
                            context.ResponseContext.HttpResponse = copy;
                            return Tuple.Create(contents, copy);
                        }
                    }
                    finally
                    {
                        AsyncLazy<Tuple<Maybe<byte[]>, HttpResponseMessage>> temp;
                        // Runs on success and on failure alike, so a failed call is not reused,
                        // and the next request after completion starts a new one.
                        ActiveTaskTracker.TryRemove(key, out temp);
                    }
                }));

            // Completes only through this caller's cancellation, letting it stop waiting without
            // touching the shared call.
            var tcs = new TaskCompletionSource<int>();
            using (cancellationToken.Register(() => tcs.TrySetCanceled(cancellationToken)))
            {
                // IsStarted is true when another caller has already read the Task, so this request
                // is joining it; the event is raised with a null sender.
                if (lazyActiveTask.IsStarted)
                {
                    CallCoalesced.Multicast(null, new CallCoalescedEventArgs {Context = context});
                }

                var activeTask = lazyActiveTask.Task;
                Task finished = await Task.WhenAny(activeTask, tcs.Task).ConfigureAwait(false);
                // Only a shared task that ran to completion gives a result. Every waiter, the
                // original caller included, gets its own copy, so disposing one does not close the
                // others' content.
                if (finished == activeTask && finished.Status == TaskStatus.RanToCompletion)
                {
                    Tuple<Maybe<byte[]>, HttpResponseMessage> task = await activeTask.ConfigureAwait(false);
                    context.ResponseContext.HttpResponse = CopyHttpResponseMessage(task.Item2, task.Item1);
                }
                else
                {
                    // trigger the exception from tcs.Task, as per the documentation. This should result in cancellation
                    await finished.ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Rebuilds status, reason phrase and headers, then wraps the buffered bytes in a new
        /// MemoryStream over the same array. Content headers are copied only when there is content,
        /// and a null original returns null.
        /// </summary>
        private static HttpResponseMessage CopyHttpResponseMessage(HttpResponseMessage originalResponse, Maybe<byte[]> contents)
        {
            // There is a dance here of first copying the http response message and also the bytes
            // This allows C# to dispose these objects while allowing other requests coalesced to these requests to
            // to receive the response as written by the http pipeline.
            if (originalResponse == null)
            {
                return null;
            }

            var originalCopy = new HttpResponseMessage
            {
                ReasonPhrase = originalResponse.ReasonPhrase,
                StatusCode = originalResponse.StatusCode,
            };

            foreach (var header in originalResponse.Headers)
            {
                originalCopy.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            if (contents.HasNoValue)
            {
                return originalCopy;
            }

            originalCopy.Content = new StreamContent(new System.IO.MemoryStream(contents.Value));
            foreach (var header in originalResponse.Content.Headers)
            {
                originalCopy.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            return originalCopy;
        }
    }
}
