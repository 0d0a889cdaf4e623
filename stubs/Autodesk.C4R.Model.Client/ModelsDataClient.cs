// Stand-in for the cloud model service client: the client of a project's models.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.C4R.Model.Client.DataContracts;
using Autodesk.Http;
using Microsoft.Extensions.Options;

namespace Autodesk.C4R.Model.Client
{
    public class ModelsDataClient : RestServiceClient, IModelsDataClient
    {
        public ModelsDataClient(IOptions<ModelOptions> options, IServiceProvider services)
            : base(options.Value, services)
        {
        }

        public Task<GetAllModelsResponse> GetAllModelsAsync(GetAllModelsRequest request) =>
            SendAsync<GetAllModelsResponse>(HttpMethod.Get, $"projects/{request.ProjectId}/models", request, null, CancellationToken.None);

        public Task<GetModelResponse> GetModelAsync(GetModelRequest request) =>
            SendAsync<GetModelResponse>(HttpMethod.Get, $"projects/{request.ProjectId}/models/{request.ModelId}", request, null, CancellationToken.None);
    }
}
