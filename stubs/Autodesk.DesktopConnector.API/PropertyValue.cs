// Stand-in for the desktop connector client library (Autodesk.DesktopConnector.API): one property value of an item.
namespace Autodesk.DesktopConnector.API
{
    public class PropertyValue
    {
        public ItemId ItemId { get; set; }
        public string PropertyDefinitionId { get; set; }
        public object Value { get; set; }
    }
}
