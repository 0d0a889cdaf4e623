// Stand-in for the maker's API gateway client library: the document-management client, signed for the signed-in user.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http;

namespace Autodesk.Gateway.Client.Forge
{
    public class ForgeDmClient : RestServiceClient, IForgeDmClient
    {
        public ForgeDmClient(ForgeDmThreeLeggedOptions options, IServiceProvider services, IRestRequestSigner signer)
            : base(options, services, signer)
        {
        }

        public Task<GetHubsResponse> GetHubsAsync(GetHubsRequest request) =>
            SendAsync<GetHubsResponse>(HttpMethod.Get, "dm/hubs", request, null, CancellationToken.None);

        public Task<GetProjectsResponse> GetProjectsAsync(GetProjectsRequest request) =>
            SendAsync<GetProjectsResponse>(HttpMethod.Get, $"dm/hubs/{request.HubId}/projects?page={request.PageParams.Number}&limit={request.PageParams.Limit}", request, null, CancellationToken.None);

        public Task<GetTopFoldersResponse> GetTopFoldersAsync(GetTopFoldersRequest request) =>
            SendAsync<GetTopFoldersResponse>(HttpMethod.Get, $"dm/hubs/{request.HubId}/projects/{request.ProjectId}/topFolders?projectFilesOnly={request.ProjectFilesOnly}", request, null, CancellationToken.None);

        public Task<GetFolderContentsResponse> GetFolderContentsAsync(GetFolderContentsRequest request) =>
            SendAsync<GetFolderContentsResponse>(HttpMethod.Get, $"dm/projects/{request.ProjectId}/folders/{Uri.EscapeDataString(request.FolderUrn.ToString())}/contents?page={request.PageParams.Number}&limit={request.PageParams.Limit}", request, null, CancellationToken.None);

        public Task<GetItemResponse> GetItemAsync(GetItemRequest request) =>
            SendAsync<GetItemResponse>(HttpMethod.Get, $"dm/projects/{request.ProjectId}/items/{Uri.EscapeDataString(request.ItemId.ToString())}?includePathInProject={request.IncludePathInProject}", request, null, CancellationToken.None);

        public Task<CheckPermissionResponse> CheckPermissionsAsync(CheckPermissionRequest request) =>
            SendAsync<CheckPermissionResponse>(HttpMethod.Post, $"dm/projects/{request.ProjectId}/commands/checkPermission", request, request.Document, CancellationToken.None);
    }
}
