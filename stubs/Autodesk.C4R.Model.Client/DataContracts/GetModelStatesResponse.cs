// Stand-in for the cloud model service client: the states of a cloud model as seen from a local copy.
namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class GetModelStatesResponse : ModelResponse
    {
        /// <summary>0 up to date, 1 out of date, 2 the local copy's version is archived.</summary>
        public int DataState { get; set; }

        /// <summary>0 none, 1 the model's changes go through the sync queue.</summary>
        public int RuntimeState { get; set; }
    }
}
