// Stand-in for the cloud model service client: what is known of one workset's permissions.
namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class CombinedWorksetInfo
    {
        public ActiveWorkset ActiveWorkset { get; set; }
        public OwnedWorkset OwnedWorkset { get; set; }
    }
}
