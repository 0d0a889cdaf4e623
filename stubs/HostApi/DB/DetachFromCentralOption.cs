// Stand-in for the host's API: whether a workshared model opens detached from its central, and what happens to its worksets.
namespace Autodesk.Revit.DB
{
    public enum DetachFromCentralOption
    {
        DoNotDetach,
        DetachAndPreserveWorksets,
        DetachAndDiscardWorksets,
        ClearTransmittedSaveAsNewCentral,
    }
}
