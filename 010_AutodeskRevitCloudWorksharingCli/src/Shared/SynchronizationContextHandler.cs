using System;
using Autodesk.Http;
using Autodesk.Http.Pipeline;

namespace Autodesk.Revit.CloudWorksharing.Clients.Shared
{
    /// <summary>
    /// Http default handler used for async operations.  Without this deadlock can occur
    /// when using synchronous calls in unit tests, or elsewhere where thread pool resources are constrained.
    /// </summary>
    public class SynchronizationContextHandler : RestClientPipelineDelegatingHandler
    {
        /// <inheritdoc />
        public override async System.Threading.Tasks.Task InvokeAsync(IRestClientContext context, System.Threading.CancellationToken cancellationToken)
        {
            // Saved so the caller's context can be put back once the request finishes.
            var curSyncContext = System.Threading.SynchronizationContext.Current;
            // With no context, continuations inside the pipeline do not post back to a blocked
            // calling thread.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                await base.InvokeAsync(context, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                // In finally so the caller's context is restored even when the request throws.
                System.Threading.SynchronizationContext.SetSynchronizationContext(curSyncContext);
            }
        }
    }
}
