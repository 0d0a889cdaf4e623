/*
 * Lets an implementer be enlisted in a given System.Transactions Transaction.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
    using System.Transactions;

    public interface ITransactionEnlistable
    {
        void enlistTransaction(Transaction transaction);
    }
}
