// Stand-in for the cloud management service's REST client library: the management client (projects, users).
using System.Threading.Tasks;
using Autodesk.Management.Client.Entities.Projects;
using Autodesk.Management.Client.Entities.Users;

namespace Autodesk.Management.Client
{
    public interface IManagementClient
    {
        Task<GetAllProjectsResponse> GetAllProjectsAsync(GetAllProjectsRequest request);
        Task<GetProjectResponse> GetProjectAsync(GetProjectRequest request);
        Task<CreateProjectResponse> CreateProjectAsync(CreateProjectRequest request);
        Task<GetUserResponse> GetUserAsync(GetUserRequest request);
    }
}
