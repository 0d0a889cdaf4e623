// Stand-in for the steel modelling library: DotNetRoots.Engineering.NamespaceMarker, with the members its callers use.
namespace DotNetRoots.Engineering
{
    /// <summary>Marks the namespace, which the callers import for types they do not use here.</summary>
    internal static class NamespaceMarker { }
}
