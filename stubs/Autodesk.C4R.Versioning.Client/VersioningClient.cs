// Stand-in for the cloud model versioning service's REST client library: the versioning client.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.C4R.Versioning.Client.Requests;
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
    }
}
