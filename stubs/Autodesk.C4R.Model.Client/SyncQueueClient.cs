// Stand-in for the cloud model service client: the client of a model's sync queue.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.C4R.Model.Client.DataContracts.SyncQueue;
using Autodesk.Http;
using Microsoft.Extensions.Options;

namespace Autodesk.C4R.Model.Client
{
    public class SyncQueueClient : RestServiceClient, ISyncQueueClient
    {
        public SyncQueueClient(IOptions<ModelOptions> options, IServiceProvider services)
            : base(options.Value, services)
        {
        }

        public Task<GetSyncQueueResponse> GetSyncQueueAsync(GetSyncQueueRequest request, CancellationToken cancellationToken) =>
            SendAsync<GetSyncQueueResponse>(HttpMethod.Get, $"projects/{request.ProjectId}/models/{Uri.EscapeDataString(request.ModelUrn ?? string.Empty)}/syncqueue", request, null, cancellationToken);
    }
}
