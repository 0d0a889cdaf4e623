// Stand-in for the steel modelling libraries: the namespace Autodesk.AdvanceSteel.CADLink.Transactions, which its callers import for nothing they use.
namespace Autodesk.AdvanceSteel.CADLink.Transactions
{
    internal static class NamespaceMarker { }
}
