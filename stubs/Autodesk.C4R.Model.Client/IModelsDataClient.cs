// Stand-in for the cloud model service client: the client of the models endpoints (a project's models, one model).
using System.Threading.Tasks;
using Autodesk.C4R.Model.Client.DataContracts;

namespace Autodesk.C4R.Model.Client
{
    public interface IModelsDataClient
    {
        Task<GetAllModelsResponse> GetAllModelsAsync(GetAllModelsRequest request);

        Task<GetModelResponse> GetModelAsync(GetModelRequest request);
    }
}
