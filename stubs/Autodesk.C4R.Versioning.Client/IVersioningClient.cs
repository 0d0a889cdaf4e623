// Stand-in for the cloud model versioning service's REST client library: the versioning client.
using System.Threading;
using System.Threading.Tasks;
using Autodesk.C4R.Versioning.Client.Entities;
using Autodesk.C4R.Versioning.Client.Requests;
using Autodesk.Http.Fluent;

namespace Autodesk.C4R.Versioning.Client
{
    public interface IVersioningClient
    {
        Task<PublishModelResponse> PublishModelLatestVersionWithoutLinks(PublishModelLatestVersionWithoutLinksRequest request, CancellationToken cancellationToken);

        Task<JsonResponse<ModelVersionPublishResult>> PublishModelLatestVersionWithoutLinks(PublishModelLatestVersionWithoutLinksRequest request);

        Task<JsonResponse<ModelVersionPublishResult>> PublishModelLatestVersion(PublishModelLatestVersionRequest request);

        Task<JsonResponse<GetJobStatusResponse>> GetJobStatus(GetJobStatusRequest request);

        Task<JsonResponse<ModelVersionPublishResult>> GetSpecificPublishedModelVersionInfo(GetSpecificPublishedModelVersionInfoRequest request);
    }
}
