// Stand-in for the host's API: how text lines up across.
namespace Autodesk.Revit.DB
{
    public enum HorizontalTextAlignment
    {
        Left,
        Center,
        Right,
    }
}
