// Stand-in for the steel modelling library: starts the engine's managed services; the engine is not rebuilt, so only that they started is kept.
namespace Autodesk.AdvanceSteel
{
    public static class ASServicesMgd
    {
        /// <summary>Stand-in plumbing: whether the managed services were started.</summary>
        public static bool IsInitialized { get; private set; }

        public static void InitializeManagedComponents() => IsInitialized = true;
    }
}
