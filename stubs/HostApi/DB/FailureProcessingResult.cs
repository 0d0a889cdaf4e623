// Stand-in for the host's API: what a failures preprocessor tells the transaction to do.
namespace Autodesk.Revit.DB
{
    public enum FailureProcessingResult
    {
        Continue,
        ProceedWithCommit,
        ProceedWithRollBack,
    }
}
