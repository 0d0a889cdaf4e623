// Stand-in for the cloud model service client: a request to read a cloud model's data as it stood at one timeline version.
namespace Autodesk.C4R.Model.Client.DataContracts.ModelData
{
    public class ReadDataRequest : ModelRequest
    {
        public int TargetVersion { get; set; }
    }
}
