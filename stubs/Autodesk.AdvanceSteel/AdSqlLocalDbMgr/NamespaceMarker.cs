// Stand-in for the steel modelling libraries: the namespace AdSqlLocalDbMgr, which its callers import for nothing they use.
namespace AdSqlLocalDbMgr
{
    internal static class NamespaceMarker { }
}
