/*
 * Stages changes to model data files in a per-transaction temp folder and applies them to the
 * model data folder through a System.Transactions commit. startWriting hands out streams on the
 * temp counterpart of a model data path. startRemovingFiles records the files to delete in a list
 * file inside a backup folder. preCommit creates the transaction and enlists the given
 * participants and a file manager. It then moves each staged file to its target and each listed
 * file into the backup folder, recording every step so it can be undone. commit or rollback then
 * finishes the transaction and deletes both temp folders, so staging, preCommit and then commit or
 * rollback is the expected order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Transactions;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Logging;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Utils;
using Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions;
using Autodesk.Social.Core.InversionOfControl;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
  public class ModelDataTransaction : IDisposable
  {
    /// <summary>
    /// Appended to the temp folder path, which makes the backup folder a sibling of the temp folder
    /// rather than a child.
    /// </summary>
    private const string PostfixOfTransactionBackupFolder = "_bak";
    /// <summary>
    /// Holds the path of one file to delete per line.
    /// </summary>
    private const string ListFileOfFilesToRemove = "filesToRemove.lst";
    private GUIDValue mTransactionId;
    private string mModelPath;
    /// <summary>
    /// Maps each staged temp path to its target path; built on first use and cached.
    /// </summary>
    private IDictionary<string, string> mAllTempPathMapping;
    private ModelDataTransactionFileManager mTransactionFileManager;
    private IModelPathUtils mModelPathUtils;
    private ISharedUtils mSharedUtils;

    /// <summary>
    /// Null until preCommit; while it is null the transaction reports Active.
    /// </summary>
    protected virtual SynchronousCommittableTransaction SynchronousTransaction { get; set; }

    protected virtual IModelPathUtils ModelPathUtils
    {
      get
      {
        if (this.mModelPathUtils == null)
          this.mModelPathUtils = CastleClassFactory.Instance.Resolve<IModelPathUtils>();
        return this.mModelPathUtils;
      }
    }

    protected virtual ISharedUtils SharedUtils
    {
      get
      {
        if (this.mSharedUtils == null)
          this.mSharedUtils = CastleClassFactory.Instance.Resolve<ISharedUtils>();
        return this.mSharedUtils;
      }
    }

    public GUIDValue TransactionId
    {
      get => this.mTransactionId;
    }

    /// <summary>
    /// Example: for transaction GUID g, the path is the model storage path plus Tx_Temp and g. The
    /// staged tree under it mirrors the model data folder.
    /// </summary>
    public string TransactionTempFolderPath
    {
      get
      {
        return Path.Combine(this.ModelPathUtils.GetModelStoragePathUsingModelPath(this.mModelPath), "Tx_Temp", this.mTransactionId.GUID.ToString());
      }
    }

    private string TransactionBackupFolderPath => this.TransactionTempFolderPath + PostfixOfTransactionBackupFolder;

    private string ListFilePathOfFilesToRemove
    {
      get => Path.Combine(this.TransactionBackupFolderPath, ListFileOfFilesToRemove);
    }

    private string ModelDataPath
    {
      get => this.ModelPathUtils.GetModelDataPathUsingModelPath(this.mModelPath);
    }

    /// <summary>
    /// Reports Active before preCommit, so staging calls are allowed. After preCommit it follows
    /// the inner transaction, which leaves Active once it commits or rolls back.
    /// </summary>
    public TransactionStatus Status
    {
      get
      {
        return this.SynchronousTransaction != null ? this.SynchronousTransaction.Status : TransactionStatus.Active;
      }
    }

    public ModelDataTransaction(GUIDValue transactionId, string strModelPath)
    {
      this.mTransactionId = transactionId;
      this.mModelPath = strModelPath;
    }

    /// <summary>
    /// Returns a writable stream on the staged copy of targetPath and creates its folder first; the
    /// caller owns the stream and must dispose it. The call is allowed only while Active.
    /// targetPath must lie under the model data folder, otherwise the mapping throws and the error
    /// comes out wrapped in ModelDataTransactionFileSystemException.
    /// </summary>
    public virtual FileStream startWriting(string targetPath)
    {
      FileStream fileStream;
      if (string.IsNullOrEmpty(targetPath))
        throw new ArgumentNullException("path");
      if (this.Status != TransactionStatus.Active)
        throw new ModelDataTransactionInvalidStatusException();
      try
      {
        string filePath = this.getTransactionTempPathFromTargetPath(targetPath);
        string directoryName = Path.GetDirectoryName(filePath);
        if (!Directory.Exists(directoryName))
          Directory.CreateDirectory(directoryName);
        fileStream = this.SharedUtils.openOrCreateFileWithRetry(filePath, false);
      }
      catch (Exception ex)
      {
        throw new ModelDataTransactionFileSystemException(ex);
      }
      return fileStream;
    }

    /// <summary>
    /// Writes each path into the remove list, and an empty collection writes nothing. If a path
    /// does not exist, the throw stops the writing, finally deletes the list file and the error
    /// comes out wrapped. As a result, either every listed file existed when it was recorded or no
    /// list file remains.
    /// </summary>
    public virtual void startRemovingFiles(ICollection<string> toBeRemovedFileList)
    {
      if (toBeRemovedFileList == null)
        throw new ArgumentNullException("toBeRemovedFileList should not be null");
      if (toBeRemovedFileList.Count == 0)
        return;
      string directoryName = Path.GetDirectoryName(this.ListFilePathOfFilesToRemove);
      if (!Directory.Exists(directoryName))
        Directory.CreateDirectory(directoryName);
      bool allFilesExist = true;
      try
      {
        using (FileStream fileStream = this.SharedUtils.openOrCreateFileWithRetry(this.ListFilePathOfFilesToRemove, false))
        {
          using (StreamWriter streamWriter = new StreamWriter(fileStream))
          {
            foreach (string filePath in (IEnumerable<string>) toBeRemovedFileList)
            {
              if (File.Exists(filePath))
              {
                streamWriter.WriteLine(filePath);
              }
              else
              {
                allFilesExist = false;
                throw new ArgumentOutOfRangeException("The file " + filePath + " to remove does not exist!");
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        throw new ModelDataTransactionFileSystemException(ex);
      }
      finally
      {
        if (!allFilesExist)
          File.Delete(this.ListFilePathOfFilesToRemove);
      }
    }

    /// <summary>
    /// Opens the staged copy rather than the committed file, so a reader sees what this transaction
    /// wrote. Unlike startWriting, it does not check the status.
    /// </summary>
    public virtual FileStream startReading(string targetPath)
    {
      FileStream fileStream;
      if (string.IsNullOrEmpty(targetPath))
        throw new ArgumentNullException("path");
      try
      {
        fileStream = this.SharedUtils.openOrCreateFileWithRetry(this.getTransactionTempPathFromTargetPath(targetPath), true);
      }
      catch (Exception ex)
      {
        throw new ModelDataTransactionFileSystemException(ex);
      }
      return fileStream;
    }

    /// <summary>
    /// While Active, deletes the staged copy of targetPath; after commit, deletes the committed
    /// file at targetPath itself. Returns false when the file is missing or when the transaction is
    /// in any other state, such as Aborted.
    /// </summary>
    public virtual bool dropFile(string targetPath)
    {
      if (this.Status == TransactionStatus.Active)
      {
        string transactionTempPathFromTargetPath = this.getTransactionTempPathFromTargetPath(targetPath);
        if (File.Exists(transactionTempPathFromTargetPath))
          File.Delete(transactionTempPathFromTargetPath);
        else
          return false;
      }
      else
      {
        if (TransactionStatus.Committed != this.Status)
          return false;
        if (File.Exists(targetPath))
          File.Delete(targetPath);
        else
          return false;
      }
      return true;
    }

    /// <summary>
    /// Must run while Active. Participants are enlisted before the file manager. Moves and removals
    /// run here rather than being deferred to Prepare. Each operation that succeeds is added to the
    /// file manager so that a later rollback can undo it; one that throws is never added. If a step
    /// fails partway through, the error comes out wrapped, and the earlier steps are undone only
    /// when rollback is called.
    /// </summary>
    public virtual void preCommit(ITransactionEnlistable[] transEnlistables)
    {
      if (this.Status != TransactionStatus.Active)
        throw new ModelDataTransactionInvalidStatusException();
      try
      {
        this.SynchronousTransaction = new SynchronousCommittableTransaction();
        if (transEnlistables != null)
        {
          foreach (ITransactionEnlistable transEnlistable in transEnlistables)
            transEnlistable.enlistTransaction(this.SynchronousTransaction.InnerTransaction);
        }
        this.mTransactionFileManager = new ModelDataTransactionFileManager();
        this.mTransactionFileManager.enlistTransaction(this.SynchronousTransaction.InnerTransaction);
      }
      catch (Exception ex)
      {
        throw new ModelDataTransactionException(ex);
      }
      try
      {
        // The mapping reflects the files present when it is first built, so later writes to the
        // temp folder are not moved.
        foreach (KeyValuePair<string, string> allTempPathMapping in (IEnumerable<KeyValuePair<string, string>>) this.getAllTempPathMapping())
        {
          string key = allTempPathMapping.Key;
          string targetFilePath = allTempPathMapping.Value;
          string directoryName = Path.GetDirectoryName(targetFilePath);
          if (!Directory.Exists(directoryName))
            Directory.CreateDirectory(directoryName);
          IModelDataTransactionRollbackableOperation rollbackableOperation = new ModelDataTransactionFileMoveOperation(key, targetFilePath);
          rollbackableOperation.Execute();
          this.mTransactionFileManager.Add(rollbackableOperation);
        }
        // The list file exists only if startRemovingFiles received a non-empty collection in which
        // every file was present.
        if (File.Exists(this.ListFilePathOfFilesToRemove))
        {
          using (Stream stream = this.SharedUtils.openFileWithRetry(this.ListFilePathOfFilesToRemove, true))
          {
            using (StreamReader streamReader = new StreamReader(stream))
            {
              while (!streamReader.EndOfStream)
              {
                string fileName = streamReader.ReadLine();
                // Each removal moves the file into the backup folder, from which a rollback can
                // restore it.
                IModelDataTransactionRollbackableOperation rollbackableOperation = new ModelDataTransactionFileRemoveOperation(fileName, this.TransactionBackupFolderPath);
                rollbackableOperation.Execute();
                this.mTransactionFileManager.Add(rollbackableOperation);
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        throw new ModelDataTransactionFileSystemException(ex);
      }
    }

    /// <summary>
    /// Committing the inner transaction makes the file manager run Prepare and then Commit. Because
    /// the backup folder is deleted afterwards, removals become permanent. preCommit must have run
    /// first, since SynchronousTransaction is null otherwise. The temp and backup folders are
    /// deleted whether or not the commit succeeds.
    /// </summary>
    public virtual void commit()
    {
      if (this.Status != TransactionStatus.Active)
        throw new ModelDataTransactionInvalidStatusException();
      try
      {
        this.SynchronousTransaction.Commit();
      }
      catch (Exception ex)
      {
        throw new ModelDataTransactionException(ex);
      }
      finally
      {
        this.removeAllTemp();
      }
    }

    /// <summary>
    /// Before preCommit this only deletes the temp folders. After preCommit, the inner rollback
    /// makes the file manager undo its operations newest first, which restores removed files from
    /// the backup folder before that folder is deleted.
    /// </summary>
    public virtual void rollback()
    {
      try
      {
        if (this.SynchronousTransaction != null)
          this.SynchronousTransaction.Rollback();
      }
      catch (Exception ex)
      {
        throw new ModelDataTransactionFileSystemException(ex);
      }
      finally
      {
        this.removeAllTemp();
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Example: with model data path D, the path D/sub/a.rvt maps to the temp folder path followed
    /// by /sub/a.rvt.
    /// </summary>
    private string getTransactionTempPathFromTargetPath(string targetPath)
    {
      return targetPath.StartsWith(this.ModelDataPath) ? targetPath.Replace(this.ModelDataPath, this.TransactionTempFolderPath) : throw new ArgumentException("Invalid data file path " + targetPath);
    }

    /// <summary>
    /// Inverse of the mapping above; used when listing staged files.
    /// </summary>
    private string getTargetPathFromTransactionTempPath(string transactionTempPath)
    {
      return transactionTempPath.StartsWith(this.TransactionTempFolderPath) ? transactionTempPath.Replace(this.TransactionTempFolderPath, this.ModelDataPath) : throw new ArgumentException("Invalid transaction temp file path " + transactionTempPath);
    }

    /// <summary>
    /// Walks the whole temp tree recursively, and a missing temp folder yields an empty map, so
    /// preCommit then moves nothing. The backup folder is a sibling of the temp folder, so its list
    /// file is never treated as a staged file.
    /// </summary>
    private IDictionary<string, string> getAllTempPathMapping()
    {
      if (this.mAllTempPathMapping == null)
      {
        this.mAllTempPathMapping = new Dictionary<string, string>();
        DirectoryInfo directoryInfo = new DirectoryInfo(this.TransactionTempFolderPath);
        if (directoryInfo.Exists)
        {
          foreach (FileInfo enumerateFile in directoryInfo.EnumerateFiles("*", SearchOption.AllDirectories))
            this.mAllTempPathMapping[enumerateFile.FullName] = this.getTargetPathFromTransactionTempPath(enumerateFile.FullName);
        }
      }
      return this.mAllTempPathMapping;
    }

    /// <summary>
    /// Errors are logged rather than thrown, so a cleanup failure does not replace the outcome of
    /// commit or rollback.
    /// </summary>
    private void removeAllTemp()
    {
      try
      {
        if (Directory.Exists(this.TransactionTempFolderPath))
          Directory.Delete(this.TransactionTempFolderPath, true);
        if (!Directory.Exists(this.TransactionBackupFolderPath))
          return;
        Directory.Delete(this.TransactionBackupFolderPath, true);
      }
      catch (Exception ex)
      {
        LogUtils.logException(ex);
      }
    }

    /// <summary>
    /// Disposes only the transaction wrapper; deleting the folders is left to commit and rollback.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposing || this.SynchronousTransaction == null)
        return;
      this.SynchronousTransaction.Dispose();
    }
  }
}
