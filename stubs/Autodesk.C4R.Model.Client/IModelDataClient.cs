// Stand-in for the cloud model service client: the client of a model's data: its data parts at a timeline version and its states.
using System.Threading.Tasks;
using Autodesk.C4R.Model.Client.DataContracts;
using Autodesk.C4R.Model.Client.DataContracts.ModelData;

namespace Autodesk.C4R.Model.Client
{
    public interface IModelDataClient
    {
        Task<ReadDataResponse> ReadDataAtTimelineVersionAsync(ReadDataRequest request);

        Task<GetModelStatesResponse> GetModelStatesAsync(ModelBasedRequest request);
    }
}
