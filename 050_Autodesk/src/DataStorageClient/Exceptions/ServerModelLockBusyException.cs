using System;
using System.Runtime.Serialization;

namespace DataStorageClient.Exceptions
{
  /// <summary>
  /// DataSource lock exception. 
  /// </summary>
  public class ServerModelLockBusyException : ServerModelException
  {
    /// <summary>
    /// DataSource model lock busy exception constructor. 
    /// </summary>
    public ServerModelLockBusyException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// DataSource model lock busy exception constructor. 
    /// </summary>
    public ServerModelLockBusyException()
      : base()
    { }

    /// <summary>
    /// DataSource model lock busy exception constructor. 
    /// </summary>
    public ServerModelLockBusyException(string message)
      : base(message)
    { }

    /// <summary>
    /// DataSource model lock busy exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServerModelLockBusyException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }
}
