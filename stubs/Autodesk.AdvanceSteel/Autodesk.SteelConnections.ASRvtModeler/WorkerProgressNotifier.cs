// Stand-in for the steel modelling library: Autodesk.SteelConnections.ASRvtModeler.WorkerProgressNotifier, with the members its callers use.
namespace Autodesk.SteelConnections.ASRvtModeler
{
    public partial class WorkerProgressNotifier
    {
        public static void MarkProgress() { }
    }
}
