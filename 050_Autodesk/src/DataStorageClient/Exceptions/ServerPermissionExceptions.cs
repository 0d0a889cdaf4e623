using System;
using System.Runtime.Serialization;

namespace DataStorageClient.Exceptions
{
  /// <summary>
  /// Model permission exception. 
  /// </summary>
  public class ServerPermissionException : Exception
  {
    /// <summary>
    /// Model permission exception constructor. 
    /// </summary>
    public ServerPermissionException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Model permission exception constructor. 
    /// </summary>
    public ServerPermissionException()
      : base()
    { }

    /// <summary>
    /// Model permission exception constructor. 
    /// </summary>
    public ServerPermissionException(string message)
      : base(message)
    { }

    /// <summary>
    /// Model permission exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServerPermissionException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// Data source permission exception which is thrown if the data source permission is in future format. 
  /// </summary>
  public class ServerPermissionsIsInFutureFormatException : ServerPermissionException
  {
    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsInFutureFormatException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsInFutureFormatException()
      : base()
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsInFutureFormatException(string message)
      : base(message)
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServerPermissionsIsInFutureFormatException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// Data source permission exception which is thrown if the data source permission is in older format. 
  /// </summary>
  public class ServerPermissionsIsInOlderFormatException : ServerPermissionException
  {
    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsInOlderFormatException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsInOlderFormatException()
      : base()
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsInOlderFormatException(string message)
      : base(message)
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServerPermissionsIsInOlderFormatException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// Data source permission exception which is thrown if the data source permission is Obsoleted. 
  /// </summary>
  public class ServerPermissionsIsObsoletedException : ServerPermissionException
  {
    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsObsoletedException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsObsoletedException()
      : base()
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsObsoletedException(string message)
      : base(message)
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServerPermissionsIsObsoletedException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// Data source permission exception which is thrown if the data source permission is reconstructed. 
  /// </summary>
  public class ServerPermissionsIsReconstructedException : ServerPermissionException
  {
    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsReconstructedException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsReconstructedException()
      : base()
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsReconstructedException(string message)
      : base(message)
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServerPermissionsIsReconstructedException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }
  
  /// <summary>
  /// Data source permission exception which is thrown if the data source permission is renewed. 
  /// </summary>
  public class ServerPermissionsIsRenewedException : ServerPermissionException
  {
    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsRenewedException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsRenewedException()
      : base()
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsRenewedException(string message)
      : base(message)
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServerPermissionsIsRenewedException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// Data source permission exception which is thrown if the data source permission is upgraded. 
  /// </summary>
  public class ServerPermissionsIsUpgradedException : ServerPermissionException
  {
    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsUpgradedException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsUpgradedException()
      : base()
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    public ServerPermissionsIsUpgradedException(string message)
      : base(message)
    { }

    /// <summary>
    /// Data source permission exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServerPermissionsIsUpgradedException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }
}
