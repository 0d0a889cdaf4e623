// Stand-in for the cloud model service client: the client of a model's sync queue.
using System.Threading;
using System.Threading.Tasks;
using Autodesk.C4R.Model.Client.DataContracts.SyncQueue;

namespace Autodesk.C4R.Model.Client
{
    public interface ISyncQueueClient
    {
        /// <summary>The model's sync queue; NotModified when it has not changed since the client last asked.</summary>
        Task<GetSyncQueueResponse> GetSyncQueueAsync(GetSyncQueueRequest request, CancellationToken cancellationToken);
    }
}
