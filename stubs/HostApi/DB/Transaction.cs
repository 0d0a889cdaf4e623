// Stand-in for the host's API: a transaction on the in-memory document; roll-back puts every element back.
using System;

namespace Autodesk.Revit.DB
{
    public class Transaction : IDisposable
    {
        private readonly Document m_document;
        private string m_name;

        public Transaction(Document document) : this(document, null) { }

        public Transaction(Document document, string name)
        {
            m_document = document;
            m_name = name;
        }

        /// <summary>
        /// Always true in this stub, even after Dispose; in the host a disposed transaction is no
        /// longer a valid object.
        /// </summary>
        public bool IsValidObject => true;

        public TransactionStatus GetStatus() => Status;

        private TransactionStatus Status { get; set; } = TransactionStatus.Uninitialized;

        public string GetName() => m_name;

        public void SetName(string name) => m_name = name;

        /// <summary>How the transaction handles failures; the stand-in posts none, so its preprocessor is not called.</summary>
        public FailureHandlingOptions GetFailureHandlingOptions() => m_failureHandlingOptions;

        public void SetFailureHandlingOptions(FailureHandlingOptions options) => m_failureHandlingOptions = options;

        private FailureHandlingOptions m_failureHandlingOptions = new FailureHandlingOptions();

        public bool HasStarted() => Status == TransactionStatus.Started;

        public bool HasEnded() => Status == TransactionStatus.Committed || Status == TransactionStatus.RolledBack;

        public TransactionStatus Start(string name)
        {
            m_name = name;
            return Start();
        }

        /// <summary>
        /// There is no status check here, so a second Start while started reaches the document
        /// again; the host throws when the transaction has already started.
        /// </summary>
        public TransactionStatus Start()
        {
            if (string.IsNullOrEmpty(m_name))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction needs a name to start.");
            }
            m_document.BeginTransaction(m_name);
            Status = TransactionStatus.Started;
            return Status;
        }

        public TransactionStatus Commit()
        {
            if (Status != TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started.");
            }
            m_document.EndTransaction(true);
            Status = TransactionStatus.Committed;
            return Status;
        }

        public TransactionStatus RollBack()
        {
            if (Status != TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started.");
            }
            m_document.EndTransaction(false);
            Status = TransactionStatus.RolledBack;
            return Status;
        }

        public void Dispose()
        {
            // A transaction left open when it is disposed is rolled back, as the host does.
            if (Status == TransactionStatus.Started)
            {
                RollBack();
            }
        }
    }
}
