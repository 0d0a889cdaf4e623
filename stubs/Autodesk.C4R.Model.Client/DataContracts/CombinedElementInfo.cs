// Stand-in for the cloud model service client: what is known of one element's permissions.
namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class CombinedElementInfo
    {
        public ActiveElement ActiveElement { get; set; }
        public OwnedElement OwnedElement { get; set; }
    }
}
