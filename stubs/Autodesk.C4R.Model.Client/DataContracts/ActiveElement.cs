// Stand-in for the cloud model service client: the last change recorded for one element.
namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class ActiveElement
    {
        public long ElementId { get; set; }
        public int WorksetId { get; set; }
        public int ModificationUserId { get; set; }
        public int ModifiedAtEpisodeId { get; set; }
        public int ModelVersion { get; set; }
    }
}
