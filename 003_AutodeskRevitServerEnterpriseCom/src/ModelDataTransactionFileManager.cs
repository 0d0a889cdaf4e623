/*
 * Volatile System.Transactions participant that holds the file operations preCommit executed and
 * undoes them if the transaction does not commit. Operations are undone newest first. Rollback and
 * InDoubt both end by clearing the list and acknowledging through Commit.
 */
using System;
using System.Collections.Generic;
using System.Transactions;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Logging;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
  public class ModelDataTransactionFileManager : IEnlistmentNotification, ITransactionEnlistable
  {
    private List<IModelDataTransactionRollbackableOperation> mOperations = new List<IModelDataTransactionRollbackableOperation>();

    public void Add(IModelDataTransactionRollbackableOperation action) => this.mOperations.Add(action);

    /// <summary>
    /// Clearing the list on success means a later rollback has nothing to undo.
    /// </summary>
    public void Commit(Enlistment enlistment)
    {
      try
      {
        this.mOperations.Clear();
        enlistment.Done();
      }
      catch (Exception ex)
      {
        LogUtils.logException(ex);
      }
    }

    public void InDoubt(Enlistment enlistment) => this.Rollback(enlistment);

    /// <summary>
    /// Calls Execute on each operation again; an operation that already ran returns early, so this
    /// only affects any not yet executed. On failure it undoes every operation newest first,
    /// logging each error, and votes to roll back with the original exception.
    /// </summary>
    public void Prepare(PreparingEnlistment preparingEnlistment)
    {
      try
      {
        foreach (IModelDataTransactionRollbackableOperation operation in this.mOperations)
          operation.Execute();
        preparingEnlistment.Prepared();
      }
      catch (Exception ex)
      {
        LogUtils.logException(ex);
        for (int index = this.mOperations.Count - 1; index >= 0; --index)
        {
          try
          {
            this.mOperations[index].Rollback();
          }
          catch (Exception rollbackEx)
          {
            LogUtils.logException(rollbackEx);
          }
        }
        preparingEnlistment.ForceRollback(ex);
      }
    }

    public void Rollback(Enlistment enlistment)
    {
      try
      {
        for (int index = this.mOperations.Count - 1; index >= 0; --index)
        {
          try
          {
            this.mOperations[index].Rollback();
          }
          catch (Exception opEx)
          {
            LogUtils.logException(opEx);
          }
        }
      }
      catch (Exception ex)
      {
        LogUtils.logException(ex);
      }
      finally
      {
        // Reuses Commit to clear the list and acknowledge with Done, so each operation is undone
        // at most once.
        this.Commit(enlistment);
      }
    }

    public void enlistTransaction(Transaction transaction)
    {
      if (transaction == null)
        return;
      // Enlists as a volatile participant; a null transaction is ignored.
      transaction.EnlistVolatile(this, EnlistmentOptions.None);
    }
  }
}
