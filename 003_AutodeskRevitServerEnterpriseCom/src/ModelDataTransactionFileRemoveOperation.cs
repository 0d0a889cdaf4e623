/*
 * Reversible removal that moves the file into a backup folder instead of deleting it, so Rollback
 * can move it back. The Removed flag guards both directions, so a repeated Execute or Rollback
 * call does nothing.
 */
using System;
using System.IO;
using Autodesk.RevitServer.Enterprise.Common.ClientServer.Helper.Logging;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
  public class ModelDataTransactionFileRemoveOperation : IModelDataTransactionRollbackableOperation
  {
    private string FilePathToRemove { get; set; }

    private string BackupFolderPath { get; set; }

    private bool Removed { get; set; }

    public ModelDataTransactionFileRemoveOperation(string filePathToRemove, string backupFolder)
    {
      this.FilePathToRemove = filePathToRemove;
      this.BackupFolderPath = backupFolder;
      this.Removed = false;
    }

    public void Execute()
    {
      if (this.Removed)
        return;
      string fileName = Path.GetFileName(this.FilePathToRemove);
      // Example: the file a.rvt under any folder, with backup folder B, goes to B/a.rvt. The
      // backup folder already exists because the list file was written there.
      string destFileName = Path.Combine(this.BackupFolderPath, fileName);
      try
      {
        File.Move(this.FilePathToRemove, destFileName);
      }
      catch (Exception)
      {
        LogUtils.logComment(string.Format("Error moving {0} to {1}.", this.FilePathToRemove, destFileName));
        throw;
      }
      this.Removed = true;
    }

    public void Rollback()
    {
      if (!this.Removed)
        return;
      string fileName = Path.GetFileName(this.FilePathToRemove);
      string destPath = Path.Combine(this.BackupFolderPath, fileName);
      // Restores the file only when the backup is present and nothing has appeared at the original
      // path. Otherwise it logs and leaves both paths as they are.
      if (File.Exists(destPath) && !File.Exists(this.FilePathToRemove))
      {
        File.Move(destPath, this.FilePathToRemove);
        this.Removed = false;
      }
      else
        LogUtils.logComment(string.Format("Cannot roll back removing file {0}", this.FilePathToRemove));
    }
  }
}
