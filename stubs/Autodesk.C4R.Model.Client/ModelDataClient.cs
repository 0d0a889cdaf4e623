// Stand-in for the cloud model service client: the model data client.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.C4R.Model.Client.DataContracts;
using Autodesk.C4R.Model.Client.DataContracts.ModelData;
using Autodesk.Http;
using Microsoft.Extensions.Options;

namespace Autodesk.C4R.Model.Client
{
    public class ModelDataClient : RestServiceClient, IModelDataClient
    {
        public ModelDataClient(IOptions<ModelOptions> options, IServiceProvider services)
            : base(options.Value, services)
        {
        }

        public Task<ReadDataResponse> ReadDataAtTimelineVersionAsync(ReadDataRequest request) =>
            SendAsync<ReadDataResponse>(HttpMethod.Get, $"projects/{request.ProjectGuid}/models/{request.ModelGuid}/data/versions/{request.TargetVersion}", request, null, CancellationToken.None);

        public Task<GetModelStatesResponse> GetModelStatesAsync(ModelBasedRequest request) =>
            SendAsync<GetModelStatesResponse>(HttpMethod.Post, $"projects/{request.ProjectGuid}/models/{request.ModelGuid}/states", request,
                new { request.ClientModelGuid, request.LocalMachineName, request.LocalModelVersion, request.LatestEpisodeGuid }, CancellationToken.None);
    }
}
