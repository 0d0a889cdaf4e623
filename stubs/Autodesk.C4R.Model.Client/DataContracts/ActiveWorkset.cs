// Stand-in for the cloud model service client: the last change recorded for one workset.
namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class ActiveWorkset
    {
        public int WorksetId { get; set; }
        public bool IsDeleted { get; set; }
        public int ModifiedAtEpisodeId { get; set; }
    }
}
