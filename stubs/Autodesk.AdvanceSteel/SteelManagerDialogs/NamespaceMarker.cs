// Stand-in for the steel modelling libraries: the namespace SteelManagerDialogs, which its callers import for nothing they use.
namespace SteelManagerDialogs
{
    internal static class NamespaceMarker { }
}
