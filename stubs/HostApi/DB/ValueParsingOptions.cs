// Stand-in for the host's API: options of one parsing call; the parts set none of their own here.
namespace Autodesk.Revit.DB
{
    public class ValueParsingOptions
    {
    }
}
