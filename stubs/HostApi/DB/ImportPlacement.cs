// Stand-in for the host's API: where an imported or linked file is placed.
namespace Autodesk.Revit.DB
{
    public enum ImportPlacement
    {
        Origin,
        Centered,
        Shared,
        Site,
    }
}
