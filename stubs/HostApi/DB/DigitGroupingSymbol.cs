// Stand-in for the host's API: the symbol that groups the digits of large numbers.
namespace Autodesk.Revit.DB
{
    public enum DigitGroupingSymbol
    {
        Comma,
        Period,
        Space,
        Apostrophe,
    }
}
