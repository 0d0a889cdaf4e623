// Stand-in for the cloud model service client: one element that a user has checked out.
namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class OwnedElement
    {
        public long ElementId { get; set; }
        public int UserId { get; set; }
    }
}
