// Stand-in for the steel modelling libraries: the namespace JointDesignUtils, which its callers import for nothing they use.
namespace JointDesignUtils
{
    internal static class NamespaceMarker { }
}
