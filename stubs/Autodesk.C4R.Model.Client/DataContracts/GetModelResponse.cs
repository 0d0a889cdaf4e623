// Stand-in for the cloud model service client: one model.
namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class GetModelResponse : ModelResponse
    {
        public Model Model { get; set; }
    }
}
