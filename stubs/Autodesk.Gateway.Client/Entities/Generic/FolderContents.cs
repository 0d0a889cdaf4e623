// Stand-in for the cloud gateway's REST client library: one entry of a folder's contents.
namespace Autodesk.Gateway.Client.Entities.Generic
{
    public class FolderContents
    {
        public FolderContentsType Type { get; set; }
        public Folder Folder { get; set; }
        public Item Item { get; set; }
    }
}
