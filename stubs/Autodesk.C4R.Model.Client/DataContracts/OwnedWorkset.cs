// Stand-in for the cloud model service client: one workset that a user has checked out.
namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class OwnedWorkset
    {
        public int WorksetId { get; set; }
        public int UserId { get; set; }
    }
}
