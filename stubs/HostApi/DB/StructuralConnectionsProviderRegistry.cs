// Stand-in for the host's API: keeps the provider of structural connections (the steel add-in).
namespace Autodesk.Revit.DB
{
    public static class StructuralConnectionsProviderRegistry
    {
        /// <summary>Stand-in plumbing: the registered provider.</summary>
        public static IStructuralConnectionsProvider Provider { get; private set; }

        public static void RegisterConnectionsProvider(IStructuralConnectionsProvider provider) => Provider = provider;
        public static void UnregisterConnectionsProvider() => Provider = null;
    }
}
