// Stand-in for the host's utility panel library: the namespace UtilityPanel, which its callers import for nothing they use.
namespace UtilityPanel
{
    internal static class NamespaceMarker { }
}
