// Stand-in for the desktop connector client library (Autodesk.DesktopConnector.API): the item found for a workspace path.
namespace Autodesk.DesktopConnector.API
{
    public class WorkspacePathToItemResult
    {
        public Result Result { get; set; }
        public Item Item { get; set; }
    }
}
