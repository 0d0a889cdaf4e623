// Stand-in for the host's API: the stages a progress report of a long operation goes through.
namespace Autodesk.Revit.DB.Events
{
    public enum ProgressStage
    {
        Started,
        RangeChanged,
        PositionChanged,
        CaptionChanged,
        Finished,
        CancelledByUser,
        Unchanged,
    }
}
