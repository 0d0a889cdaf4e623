// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Profiles.NamespaceMarker, with the members its callers use.
namespace Autodesk.AdvanceSteel.Profiles
{
    /// <summary>Marks the namespace, which the callers import for types they do not use here.</summary>
    internal static class NamespaceMarker { }
}
