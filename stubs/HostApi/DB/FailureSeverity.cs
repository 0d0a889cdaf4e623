// Stand-in for the host's API: how serious a failure is.
namespace Autodesk.Revit.DB
{
    public enum FailureSeverity
    {
        None,
        Warning,
        Error,
        DocumentCorruption,
    }
}
