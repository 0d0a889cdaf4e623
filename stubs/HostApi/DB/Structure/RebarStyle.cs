// Stand-in for the host's API: a bar's style.
namespace Autodesk.Revit.DB.Structure
{
    public enum RebarStyle
    {
        Standard,
        StirrupTie,
    }
}
