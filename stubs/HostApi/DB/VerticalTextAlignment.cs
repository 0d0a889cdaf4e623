// Stand-in for the host's API: how text lines up from top to bottom.
namespace Autodesk.Revit.DB
{
    public enum VerticalTextAlignment
    {
        Top,
        Middle,
        Bottom,
    }
}
