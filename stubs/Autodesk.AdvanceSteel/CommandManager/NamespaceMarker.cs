// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.CommandManager, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.CommandManager
{
    internal static class NamespaceMarker { }
}
