// Stand-in for the maker's desktop analytics SDK: a JSON value of an analytics record (the parts only name it in a using alias).
namespace Autodesk.ADPDesktopSDK
{
    public class JsonValue
    {
    }
}
