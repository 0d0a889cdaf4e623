// Stand-in for the host's API: what ended the transaction a DocumentChanged reports.
namespace Autodesk.Revit.DB.Events
{
    public enum UndoOperation
    {
        TransactionCommitted,
        TransactionUndone,
        TransactionRedone,
        TransactionCanceled,
    }
}
