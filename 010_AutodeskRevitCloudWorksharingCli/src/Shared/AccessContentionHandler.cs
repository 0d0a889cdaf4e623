using Autodesk.Http.Pipeline;
using Autodesk.Revit.CloudWorksharing.Shared;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Revit.CloudWorksharing.Clients.Shared
{
    /// <summary>
    /// Responsible for intercepting an operation and trying to execute it.
    /// If it fails because of a 409 Conflict (currently only Access Contention)
    /// then it will use the capabilities exposed by the <see cref="IModelAccessRetrier"/>
    /// to retry the operation according to the <see cref="IModelAccessRetryAlgorithm"/>
    /// defined for the operation.
    /// </summary>
    public class AccessContentionHandler : RestClientPipelineDelegatingHandler
    {
        private readonly IModelAccessRetrier _modelAccessRetrier;

        public AccessContentionHandler(IModelAccessRetrier modelAccessRetrier)
        {
            _modelAccessRetrier = modelAccessRetrier;
        }

        /// <summary>
        /// Retries only requests carrying a "ModelAccessContentionRetryAlgo" property; every other
        /// request passes straight to the inner handler.
        /// </summary>
        public override async Task InvokeAsync(Autodesk.Http.IRestClientContext context, CancellationToken cancellationToken)
        {
            var request = context.RequestContext.Request;

            if (request.Properties.TryGetValue("ModelAccessContentionRetryAlgo", out var modelAccessContentionRetryAlgo))
            {
                // If the property is not an IModelAccessRetryAlgorithm, algo is null and is still
                // passed to the retrier.
                var algo = modelAccessContentionRetryAlgo as IModelAccessRetryAlgorithm;
                // The retrier takes a synchronous callback, so each attempt blocks on the inner
                // send and the retry loop runs synchronously on this thread.
                _modelAccessRetrier.Retry(algo, (Autodesk.Http.IRestClientContext clientCtx, CancellationToken tkn) => InnerHandler.SendAsync(clientCtx, tkn).GetAwaiter().GetResult(), context, cancellationToken);
            }
            else
            {
                await InnerHandler.SendAsync(context, cancellationToken).ConfigureAwait(false);
            }
        }

        public override Task PostInvokeAsync(Autodesk.Http.IRestClientContext context, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        public override Task PreInvokeAsync(Autodesk.Http.IRestClientContext context, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}
