// Stand-in for the cloud gateway's REST client library: whether an entry of a folder's contents is a folder or an item.
namespace Autodesk.Gateway.Client.Entities.Generic
{
    public enum FolderContentsType
    {
        Folder,
        Item,
    }
}
