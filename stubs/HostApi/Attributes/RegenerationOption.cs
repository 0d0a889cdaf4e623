// Stand-in for the host's API: when the document regenerates.
namespace Autodesk.Revit.Attributes
{
    public enum RegenerationOption
    {
        Manual = 1,
    }
}
