/*
 * Marks a model data transaction failure that arose from a file system operation.
 */
using System;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
  public class ModelDataTransactionFileSystemException : ModelDataTransactionException
  {
    public ModelDataTransactionFileSystemException(Exception innerException)
      : base(innerException)
    {
    }
  }
}
