// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.CADAccess.WorkerProgressNotifier, with the members its callers use.
namespace Autodesk.AdvanceSteel.CADAccess
{
    public partial class WorkerProgressNotifier
    {
        public static bool IsCalculationCancelled() { return default; }
    }
}
