// Stand-in for the steel link library: the host's solid modeler as the steel engine uses it: its registered id (below 0 until registered) and its activity.
using System;

namespace Autodesk.SteelConnections.ASRvtModeler
{
    public static class RevitModeler
    {
        public static int ModelerType { get; set; } = -1;

        public static event Action OnModelerProcessing;

        internal static void RaiseProcessing() => OnModelerProcessing?.Invoke();
    }
}
