// Stand-in for the steel modelling libraries: the namespace AdSchemaCS, which its callers import for nothing they use.
namespace AdSchemaCS
{
    internal static class NamespaceMarker { }
}
