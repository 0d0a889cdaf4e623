// Stand-in for the steel link library: starts and stops the drawing host the steel engine runs in; the drawing host is not rebuilt, so only its running state is kept.
namespace Autodesk.SteelConnections.ASRvtModeler
{
    public static class ExtRevitDwgHost
    {
        /// <summary>Stand-in plumbing: whether the drawing host runs.</summary>
        public static bool IsRunning { get; private set; }

        public static void StartExtRealDwg() => IsRunning = true;
        public static void StopExtRealDWG() => IsRunning = false;
    }
}
