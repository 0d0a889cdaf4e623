// Stand-in for the cloud model service client: the client of a model's permissions endpoints.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.C4R.Model.Client.DataContracts;
using Autodesk.Http;
using Microsoft.Extensions.Options;

namespace Autodesk.C4R.Model.Client
{
    public class ModelPermissionClient : RestServiceClient, IModelPermissionClient
    {
        public ModelPermissionClient(IOptions<ModelOptions> options, IServiceProvider services)
            : base(options.Value, services)
        {
        }

        public Task<GetUsersWithPermissionsResponse> GetUsersWithPermissionsAsync(GetUsersWithPermissionsRequest request, CancellationToken cancellationToken) =>
            SendAsync<GetUsersWithPermissionsResponse>(HttpMethod.Get, Permissions(request) + "/users", request, null, cancellationToken);

        public Task RelinquishUsersAsync(RelinquishUsersRequest request, CancellationToken cancellationToken) =>
            SendAsync<ModelResponse>(HttpMethod.Post, Permissions(request) + "/relinquish", request, new { request.Users }, cancellationToken);

        public Task<GetAllPermissionsResponse> GetAllPermissionsAsync(GetAllPermissionsRequest request, CancellationToken cancellationToken) =>
            SendAsync<GetAllPermissionsResponse>(HttpMethod.Post, Permissions(request), request, new
            {
                request.BaseModelVersionForAeSnapshots,
                request.ClientModelGuid,
                request.LocalModelVersion,
                request.LatestEpisodeGuid,
                request.LocalMachineName,
                request.ContinuationToken,
            }, cancellationToken);

        private static string Permissions(ModelRequest request) => $"projects/{request.ProjectGuid}/models/{request.ModelGuid}/permissions";
    }
}
