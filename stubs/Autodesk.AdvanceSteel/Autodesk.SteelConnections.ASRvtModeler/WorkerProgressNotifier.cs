// Stand-in for the steel link library: tells that the modeler is working, so that watchers know the engine is alive.
namespace Autodesk.SteelConnections.ASRvtModeler
{
    public static class WorkerProgressNotifier
    {
        public static void MarkProgress() => RevitModeler.RaiseProcessing();
    }
}
