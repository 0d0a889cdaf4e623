// Stand-in for the desktop connector client library (Autodesk.DesktopConnector.API): a drive of the connector (one cloud data source).
namespace Autodesk.DesktopConnector.API
{
    public class Drive
    {
        public ItemId Id { get; set; }
        public string DriveType { get; set; }
        public Item Root { get; set; }
    }
}
