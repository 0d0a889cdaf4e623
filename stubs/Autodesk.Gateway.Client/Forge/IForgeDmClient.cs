// Stand-in for the maker's API gateway client library: the document-management client (hubs, projects, folders, items, permissions).
using System.Threading.Tasks;

namespace Autodesk.Gateway.Client.Forge
{
    public interface IForgeDmClient
    {
        Task<GetHubsResponse> GetHubsAsync(GetHubsRequest request);
        Task<GetProjectsResponse> GetProjectsAsync(GetProjectsRequest request);
        Task<GetTopFoldersResponse> GetTopFoldersAsync(GetTopFoldersRequest request);
        Task<GetFolderContentsResponse> GetFolderContentsAsync(GetFolderContentsRequest request);
        Task<GetItemResponse> GetItemAsync(GetItemRequest request);
        Task<CheckPermissionResponse> CheckPermissionsAsync(CheckPermissionRequest request);
    }
}
