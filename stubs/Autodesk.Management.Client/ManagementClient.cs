// Stand-in for the cloud management service's REST client library: the management client, signed for the signed-in user.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http;
using Autodesk.Management.Client.Entities.Projects;
using Autodesk.Management.Client.Entities.Users;
using Microsoft.Extensions.Options;

namespace Autodesk.Management.Client
{
    public class ManagementClient : RestServiceClient, IManagementClient
    {
        public ManagementClient(IOptions<ManagementOptions> options, IServiceProvider services, ThreeLeggedAuthorization<IManagementClient> authorization)
            : base(options.Value, services, authorization.Signer)
        {
        }

        public Task<GetAllProjectsResponse> GetAllProjectsAsync(GetAllProjectsRequest request) =>
            SendAsync<GetAllProjectsResponse>(HttpMethod.Post, "v1/projects/search", request, new { request.VersionFilter }, CancellationToken.None);

        public Task<GetProjectResponse> GetProjectAsync(GetProjectRequest request) =>
            SendAsync<GetProjectResponse>(HttpMethod.Get, $"v1/projects/{request.Id}", request, null, CancellationToken.None);

        public Task<CreateProjectResponse> CreateProjectAsync(CreateProjectRequest request) =>
            SendAsync<CreateProjectResponse>(HttpMethod.Post, "v1/projects", request, request.Project, CancellationToken.None);

        public Task<GetUserResponse> GetUserAsync(GetUserRequest request) =>
            SendAsync<GetUserResponse>(HttpMethod.Get, $"v1/users/{request.Id}", request, null, CancellationToken.None);
    }
}
