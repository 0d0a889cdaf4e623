/*
 * Declares an operation with an Execute step and a matching Rollback step.
 */
namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
    public interface IModelDataTransactionRollbackableOperation
    {
        void Execute();

        void Rollback();
    }
}
