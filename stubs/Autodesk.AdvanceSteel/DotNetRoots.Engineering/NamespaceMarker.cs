// Stand-in for the steel modelling libraries: the namespace DotNetRoots.Engineering, which its callers import for nothing they use.
namespace DotNetRoots.Engineering
{
    internal static class NamespaceMarker { }
}
