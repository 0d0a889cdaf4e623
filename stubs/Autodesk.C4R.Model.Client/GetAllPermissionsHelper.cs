// Stand-in for the cloud model service client: reads the pages of a model's permission updates one by one and merges them.
using System.Threading;
using System.Threading.Tasks;
using Autodesk.C4R.Model.Client.DataContracts;

namespace Autodesk.C4R.Model.Client
{
    public class GetAllPermissionsHelper
    {
        private readonly IModelPermissionClient m_client;
        private readonly GetAllPermissionsRequest m_request;
        private bool m_lastPageRead;

        public GetAllPermissionsHelper(IModelPermissionClient client, GetAllPermissionsRequest request)
        {
            m_client = client;
            m_request = request;
        }

        /// <summary>The active-element snapshots of the page read last.</summary>
        public System.Collections.Generic.List<DownloadableResourceInfo> CurrentPageAESnapshotInfos { get; private set; }

        /// <summary>Every page read so far, merged; the status and headers are the last page's.</summary>
        public GetAllPermissionsResponse AggregatedPageResponse { get; private set; }

        /// <summary>Reads the next page; false once the last page has been read.</summary>
        public async Task<bool> HasPagedResult()
        {
            if (m_lastPageRead)
            {
                return false;
            }
            var page = await m_client.GetAllPermissionsAsync(m_request, CancellationToken.None).ConfigureAwait(false);
            CurrentPageAESnapshotInfos = page.ActiveElementSnapshotInfos;
            if (AggregatedPageResponse == null)
            {
                AggregatedPageResponse = page;
            }
            else
            {
                AggregatedPageResponse.Ownership.OwnedElements.AddRange(page.Ownership.OwnedElements);
                AggregatedPageResponse.Ownership.OwnedWorksets.AddRange(page.Ownership.OwnedWorksets);
                AggregatedPageResponse.EditingRequests.AddRange(page.EditingRequests);
                AggregatedPageResponse.Users.AddRange(page.Users);
                AggregatedPageResponse.LatestVersionForAeSnapshots = page.LatestVersionForAeSnapshots;
                AggregatedPageResponse.StatusCode = page.StatusCode;
                AggregatedPageResponse.Headers = page.Headers;
            }
            m_request.ContinuationToken = page.ContinuationToken;
            m_lastPageRead = page.ContinuationToken == null || !page.IsSuccessStatusCode;
            return true;
        }
    }
}
