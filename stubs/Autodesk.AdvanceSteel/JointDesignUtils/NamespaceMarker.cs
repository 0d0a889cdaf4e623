// Stand-in for the steel modelling library: JointDesignUtils.NamespaceMarker, with the members its callers use.
namespace JointDesignUtils
{
    /// <summary>Marks the namespace, which the callers import for types they do not use here.</summary>
    internal static class NamespaceMarker { }
}
