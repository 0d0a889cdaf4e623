/*
 * Creates and reopens ModelDataTransaction instances for a model, preparing or checking their temp
 * folder.
 */
using System.IO;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.DataContract.Model;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Logging;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
  public class ModelDataTransactionManager
  {
    /// <summary>
    /// Uses a fresh GUID. Any existing folder at that path is deleted, then an empty temp folder is
    /// created, so a new transaction starts without staged files.
    /// </summary>
    public static ModelDataTransaction createModelDataTransaction(
      string modelPath)
    {
      GUIDValue transactionId = GUIDValue.NewGUIDValue();
      ModelDataTransaction dataTransaction = new ModelDataTransaction(transactionId, modelPath);
      string transactionTempFolderPath = dataTransaction.TransactionTempFolderPath;
      if (Directory.Exists(transactionTempFolderPath))
      {
        LogUtils.logComment("Temporary folder is existing for ModelDataTransaction: " + transactionId.ToString());
        Directory.Delete(transactionTempFolderPath, true);
      }
      Directory.CreateDirectory(transactionTempFolderPath);
      return dataTransaction;
    }

    /// <summary>
    /// Rebuilds a transaction from an existing ID. A missing temp folder is only logged, and the
    /// instance is returned anyway.
    /// </summary>
    public static ModelDataTransaction getModelDataTransaction(
      GUIDValue transactionId,
      string modelPath)
    {
      ModelDataTransaction dataTransaction = new ModelDataTransaction(transactionId, modelPath);
      if (!Directory.Exists(dataTransaction.TransactionTempFolderPath))
        LogUtils.logComment("Temporary folder is nonexistent for ModelDataTransaction: " + transactionId.ToString());
      return dataTransaction;
    }
  }
}
