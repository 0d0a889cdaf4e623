// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.Profiles, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.Profiles
{
    internal static class NamespaceMarker { }
}
