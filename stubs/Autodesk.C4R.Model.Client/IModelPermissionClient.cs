// Stand-in for the cloud model service client: the client of the model permissions endpoints.
using System.Threading;
using System.Threading.Tasks;
using Autodesk.C4R.Model.Client.DataContracts;

namespace Autodesk.C4R.Model.Client
{
    public interface IModelPermissionClient
    {
        Task<GetUsersWithPermissionsResponse> GetUsersWithPermissionsAsync(GetUsersWithPermissionsRequest request, CancellationToken cancellationToken);

        Task RelinquishUsersAsync(RelinquishUsersRequest request, CancellationToken cancellationToken);

        /// <summary>One page of the permissions; the request's ContinuationToken names the page.</summary>
        Task<GetAllPermissionsResponse> GetAllPermissionsAsync(GetAllPermissionsRequest request, CancellationToken cancellationToken);
    }
}
