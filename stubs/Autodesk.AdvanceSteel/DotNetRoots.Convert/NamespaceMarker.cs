// Stand-in for the steel modelling libraries: the namespace DotNetRoots.Convert, which its callers import for nothing they use.
namespace DotNetRoots.Convert
{
    internal static class NamespaceMarker { }
}
