/*
 * Reversible move of one staged file to its target path. Execute moves the file once and records
 * that it did. Rollback moves it back only if the target exists and the source does not, otherwise
 * it only logs, so a rollback does not overwrite a file.
 */
using System;
using System.IO;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Logging;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
  public class ModelDataTransactionFileMoveOperation : IModelDataTransactionRollbackableOperation
  {
    private string mSourceFilePath;
    private string mTargetFilePath;

    private bool Moved { get; set; }

    public ModelDataTransactionFileMoveOperation(string sourceFilePath, string targetFilePath)
    {
      this.mSourceFilePath = sourceFilePath;
      this.mTargetFilePath = targetFilePath;
      this.Moved = false;
    }

    /// <summary>
    /// File.Move fails if the target already exists. The failure is logged and rethrown, and Moved
    /// stays false, so a rollback skips this operation.
    /// </summary>
    public void Execute()
    {
      if (this.Moved)
        return;
      try
      {
        File.Move(this.mSourceFilePath, this.mTargetFilePath);
      }
      catch (Exception)
      {
        LogUtils.logComment(string.Format("Error moving {0} to {1}", this.mSourceFilePath, this.mTargetFilePath));
        throw;
      }
      this.Moved = true;
    }

    public void Rollback()
    {
      if (!this.Moved)
        return;
      if (File.Exists(this.mTargetFilePath) && !File.Exists(this.mSourceFilePath))
      {
        File.Move(this.mTargetFilePath, this.mSourceFilePath);
        this.Moved = false;
      }
      else
        LogUtils.logComment(string.Format("Cannot roll back moving file {0} to {1}", this.mSourceFilePath, this.mTargetFilePath));
    }
  }
}
