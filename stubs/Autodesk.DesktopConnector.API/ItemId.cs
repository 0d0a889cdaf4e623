// Stand-in for the desktop connector client library (Autodesk.DesktopConnector.API): the id of a connector item (its workspace path).
namespace Autodesk.DesktopConnector.API
{
    public class ItemId
    {
        public ItemId(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString() => Value;
    }
}
