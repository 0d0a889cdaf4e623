// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.ClassInformation, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.ClassInformation
{
    internal static class NamespaceMarker { }
}
