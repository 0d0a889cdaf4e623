// Stand-in for the host's API: which worksets of a workshared model open.
namespace Autodesk.Revit.DB
{
    public enum WorksetConfigurationOption
    {
        CloseAllWorksets,
        OpenAllWorksets,
        OpenLastViewed,
    }
}
