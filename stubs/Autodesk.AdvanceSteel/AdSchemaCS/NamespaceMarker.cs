// Stand-in for the steel modelling library: AdSchemaCS.NamespaceMarker, with the members its callers use.
namespace AdSchemaCS
{
    /// <summary>Marks the namespace, which the callers import for types they do not use here.</summary>
    internal static class NamespaceMarker { }
}
