// Stand-in for the cloud model versioning service's REST client library: the versioning client.
using System.Threading;
using System.Threading.Tasks;
using Autodesk.C4R.Versioning.Client.Requests;

namespace Autodesk.C4R.Versioning.Client
{
    public interface IVersioningClient
    {
        Task<PublishModelResponse> PublishModelLatestVersionWithoutLinks(PublishModelLatestVersionWithoutLinksRequest request, CancellationToken cancellationToken);
    }
}
