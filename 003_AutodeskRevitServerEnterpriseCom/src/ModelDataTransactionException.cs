/*
 * Base exception for model data transaction failures. It wraps an inner exception and reuses that
 * exception's message.
 */
using System;
using Autodesk.RevitServer.Enterprise.Common.Server.Helper.Exceptions;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
  public class ModelDataTransactionException : ModelException
  {
    public ModelDataTransactionException(Exception innerException)
      : base(innerException.Message, innerException)
    {
    }
  }
}
