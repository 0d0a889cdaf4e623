// Stand-in for the host's API: how an element stands in a phase.
namespace Autodesk.Revit.DB
{
    public enum ElementOnPhaseStatus
    {
        None,
        Past,
        Existing,
        Demolished,
        New,
        Temporary,
        Future,
    }
}
