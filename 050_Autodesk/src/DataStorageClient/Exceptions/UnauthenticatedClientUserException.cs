using System;
using DataStorageClient.Exceptions;
using System.Runtime.Serialization;

namespace DataStorageClient.Exceptions
{
  /// <summary>
  /// Unauthenticated client user exception 
  /// </summary>
  public class UnauthenticatedClientUserException : CentralModelException
  {
    /// <summary>
    /// Unauthenticated client user exception constructor. 
    /// </summary>
    public UnauthenticatedClientUserException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }
    /// <summary>
    /// Unauthenticated client user exception constructor. 
    /// </summary>

    public UnauthenticatedClientUserException()
      : base()
    { }
    /// <summary>
    /// Unauthenticated client user exception constructor. 
    /// </summary>

    public UnauthenticatedClientUserException(string message)
      : base(message)
    { }

    /// <summary>
    /// Unauthenticated client user exception constructor. 
    /// </summary>
    [Obsolete]
    protected UnauthenticatedClientUserException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }
}
