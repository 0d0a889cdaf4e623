/*
 * Error raised when a call runs in the wrong transaction state; it passes a Win32Exception built
 * from the code in the static field to the base exception.
 */
using System;
using System.ComponentModel;

namespace Autodesk.RevitServer.Enterprise.Common.Server.Helper
{
  public class ModelDataTransactionInvalidStatusException : ModelDataTransactionException
  {
    private static uint XACT_E_NOTRANSACTION = 2147799054;

    public ModelDataTransactionInvalidStatusException()
      : base(new Win32Exception((int) ModelDataTransactionInvalidStatusException.XACT_E_NOTRANSACTION))
    {
    }
  }
}
