/*
 * Wraps a CommittableTransaction so that Commit and Rollback return only after its
 * TransactionCompleted event fires or a wait limit passes. The completion handler sets an
 * auto-reset event that each of those calls waits on. The transaction timeout is the maximum that
 * the transaction manager allows.
 */
using System;
using System.Threading;
using System.Transactions;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
  public class SynchronousCommittableTransaction : IDisposable
  {
    private static TimeSpan sTransactionTimeout = TransactionManager.MaximumTimeout;
    /// <summary>
    /// Wait limit for the completion event, twice the manager's maximum timeout; the calls return
    /// after this long even if the event never fires.
    /// </summary>
    private static TimeSpan sTransactionCompletedEventTimeout = SynchronousCommittableTransaction.sTransactionTimeout + TransactionManager.MaximumTimeout;
    private AutoResetEvent mTransactionCompletedEvent;

    public CommittableTransaction InnerTransaction { get; private set; }

    public SynchronousCommittableTransaction()
    {
      this.InnerTransaction = new CommittableTransaction(SynchronousCommittableTransaction.sTransactionTimeout);
      this.InnerTransaction.TransactionCompleted += new TransactionCompletedEventHandler(this.InnerTransaction_TransactionCompleted);
    }

    /// <summary>
    /// Created on first use. An AutoResetEvent keeps a signal until one wait consumes it, so a
    /// completion that fires before the wait starts is still seen.
    /// </summary>
    protected virtual AutoResetEvent CommitResetEvent
    {
      get
      {
        if (this.mTransactionCompletedEvent == null)
          this.mTransactionCompletedEvent = new AutoResetEvent(false);
        return this.mTransactionCompletedEvent;
      }
    }

    private void InnerTransaction_TransactionCompleted(object sender, TransactionEventArgs e)
    {
      this.CommitResetEvent.Set();
    }

    public TransactionStatus Status => this.InnerTransaction.TransactionInformation.Status;

    public void Commit()
    {
      this.InnerTransaction.Commit();
      // CommittableTransaction.Commit throws if the transaction aborts, so this wait runs only
      // when the commit call returns normally.
      this.CommitResetEvent.WaitOne(SynchronousCommittableTransaction.sTransactionCompletedEventTimeout);
    }

    public void Rollback()
    {
      this.InnerTransaction.Rollback();
      this.CommitResetEvent.WaitOne(SynchronousCommittableTransaction.sTransactionCompletedEventTimeout);
    }

    /// <summary>
    /// Passes the exception as the reason for the abort.
    /// </summary>
    public void Rollback(Exception e)
    {
      this.InnerTransaction.Rollback(e);
      this.CommitResetEvent.WaitOne(SynchronousCommittableTransaction.sTransactionCompletedEventTimeout);
    }

    /// <summary>
    /// Disposes the event only if it was ever created.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposing)
        return;
      if (this.InnerTransaction != null)
        this.InnerTransaction.Dispose();
      if (this.mTransactionCompletedEvent == null)
        return;
      this.mTransactionCompletedEvent.Dispose();
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
