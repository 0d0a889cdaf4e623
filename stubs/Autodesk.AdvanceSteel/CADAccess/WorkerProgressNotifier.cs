// Stand-in for the steel modelling library: tells whether a running calculation was cancelled; the stand-in runs none in the background, so none is.
namespace Autodesk.AdvanceSteel.CADAccess
{
    public static class WorkerProgressNotifier
    {
        public static bool IsCalculationCancelled() => false;
    }
}
