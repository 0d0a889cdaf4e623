// Stand-in for the cloud model versioning service's REST client library: the versioning client.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.C4R.Versioning.Client.Entities;
using Autodesk.C4R.Versioning.Client.Requests;
using Autodesk.Http.Fluent;
using Autodesk.Http;
using Microsoft.Extensions.Options;

namespace Autodesk.C4R.Versioning.Client
{
    public class VersioningClient : RestServiceClient, IVersioningClient
    {
        public VersioningClient(IOptions<VersioningOptions> options, IServiceProvider services)
            : base(options.Value, services)
        {
        }

        public Task<PublishModelResponse> PublishModelLatestVersionWithoutLinks(PublishModelLatestVersionWithoutLinksRequest request, CancellationToken cancellationToken) =>
            SendAsync<PublishModelResponse>(HttpMethod.Post, $"projects/{request.ProjectId}/models/{request.ModelId}/publish", request, new { request.RequestId, request.DryRunOnly }, cancellationToken);

        public Task<JsonResponse<ModelVersionPublishResult>> PublishModelLatestVersionWithoutLinks(PublishModelLatestVersionWithoutLinksRequest request) =>
            SendAsync<JsonResponse<ModelVersionPublishResult>>(HttpMethod.Post, $"projects/{request.ProjectId}/models/{request.ModelId}/publish", request, new { request.RequestId, request.DryRunOnly }, CancellationToken.None);

        public Task<JsonResponse<ModelVersionPublishResult>> PublishModelLatestVersion(PublishModelLatestVersionRequest request) =>
            SendAsync<JsonResponse<ModelVersionPublishResult>>(HttpMethod.Post, $"projects/{request.ProjectId}/models/{request.ModelId}/publish", request, new { request.RequestId, request.DryRunOnly, WithLinks = true }, CancellationToken.None);

        public Task<JsonResponse<GetJobStatusResponse>> GetJobStatus(GetJobStatusRequest request) =>
            SendAsync<JsonResponse<GetJobStatusResponse>>(HttpMethod.Get, $"projects/{request.ProjectId}/models/{request.ModelId}/publish/jobs/{request.JobId}", request, null, CancellationToken.None);

        public Task<JsonResponse<ModelVersionPublishResult>> GetSpecificPublishedModelVersionInfo(GetSpecificPublishedModelVersionInfoRequest request) =>
            SendAsync<JsonResponse<ModelVersionPublishResult>>(HttpMethod.Get, $"projects/{request.ProjectId}/models/{request.ModelId}/versions/{request.Version}/publish", request, null, CancellationToken.None);
    }
}
