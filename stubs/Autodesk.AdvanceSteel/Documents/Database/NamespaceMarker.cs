// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.Documents.Database, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.Documents.Database
{
    internal static class NamespaceMarker { }
}
