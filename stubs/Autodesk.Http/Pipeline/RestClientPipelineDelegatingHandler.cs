// Stand-in for the maker's REST client library: a pipeline handler. It runs its pre step, the rest of the
// pipeline, then its post step; a handler overrides what it needs.
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Http.Pipeline
{
    public abstract class RestClientPipelineDelegatingHandler
    {
        /// <summary>Stand-in plumbing: the rest of the pipeline, set by <see cref="RestClientPipeline"/>.</summary>
        public RestClientPipelineDelegatingHandler InnerHandler { get; set; }

        public virtual async Task InvokeAsync(IRestClientContext context, CancellationToken cancellationToken)
        {
            await PreInvokeAsync(context, cancellationToken).ConfigureAwait(false);
            if (InnerHandler != null)
            {
                await InnerHandler.InvokeAsync(context, cancellationToken).ConfigureAwait(false);
            }
            await PostInvokeAsync(context, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>Runs this handler and the rest of the pipeline after it.</summary>
        public Task SendAsync(IRestClientContext context, CancellationToken cancellationToken) => InvokeAsync(context, cancellationToken);

        public virtual Task PreInvokeAsync(IRestClientContext context, CancellationToken cancellationToken) => Task.CompletedTask;

        public virtual Task PostInvokeAsync(IRestClientContext context, CancellationToken cancellationToken) => Task.CompletedTask;
    }
}
