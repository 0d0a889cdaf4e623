// Stand-in for the host's API: how a topography link gets its surfaces.
namespace Autodesk.Revit.DB.Architecture
{
    public enum TopographyLinkLoadType
    {
        Load,
        Reload,
        ReloadFrom,
    }
}
