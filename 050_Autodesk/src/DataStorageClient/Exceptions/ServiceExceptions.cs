using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace DataStorageClient.Exceptions
{
  /// <summary>
  /// Attribute that maps a FaultException to our custom exceptions.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public class FaultToExceptionMapAttribute : Attribute
  {
    /// <summary>
    /// Given name of Fault, throw custom exception.  
    /// </summary>
    public string FaultType { get; private set; }

    /// <summary>
    /// Map attribute constructor. 
    /// </summary>
    public FaultToExceptionMapAttribute(string faultType)
    {
      // Must equal the simple class name of the fault detail type. For example,
      // "ModelAccessContentionRetryDismissedFault" matches the class of that name.
      FaultType = faultType;
    }
  }

  /// <summary>
  /// Service exception.
  /// </summary>
  [FaultToExceptionMap("ServiceFault")]
  public class ServiceException : Exception
  {
    /// <summary>
    /// Service exception constructor. 
    /// </summary>
    public ServiceException(string errMsg, Exception innerException)
          : base(errMsg, innerException)
    { }

    /// <summary>
    /// Service exception constructor. 
    /// </summary>
    public ServiceException()
      : base()
    { }

    /// <summary>
    /// Service exception constructor. 
    /// </summary>
    public ServiceException(string message)
      : base(message)
    { }

    /// <summary>
    /// Service exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServiceException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    /// <summary>
    /// Overridden by subclasses to provide a more user-friendly description of the exception for display in the UI.
    /// </summary>
    public virtual string GetErrorDesciption()
    {
      // Shown for ServiceFault and for subclasses without an override.
      return "An internal error happened on the server, please contact the server administrator.";
    }

    /// <summary>
    /// Becomes true only after sMap is fully filled inside the lock. The unlocked check in
    /// CanTransformToServiceException depends on that order.
    /// </summary>
    static private bool sMapIntialized = false;
    /// <summary>
    /// This map is filled only from the ServiceException hierarchy. The same fault name on a
    /// CentralModelException subclass lands in the other map, with no clash.
    /// </summary>
    static private Dictionary<string, Type> sMap = new Dictionary<string, Type>();

    static IEnumerable<Type> FindAllDerivedExceptionTypesAndSelf()
    {
      // Only the executing assembly is scanned, so subclasses declared elsewhere are never mapped.
      var allTypes = Assembly.GetExecutingAssembly().GetTypes();

      foreach (var t in allTypes)
      {
        if (t.IsSubclassOf(typeof(ServiceException)))
        {
          yield return t;
        }
      }

      // The base is yielded separately because IsSubclassOf excludes the type itself. Without it,
      // the ServiceFault entry would be lost.
      yield return typeof(ServiceException);
    }

    private static void InitializeMap()
    {
      lock (sMap)
      {
        if (!sMapIntialized)
        {
          foreach (Type t in FindAllDerivedExceptionTypesAndSelf())
          {
            // inherit is false, so a subclass does not repeat its base's ServiceFault name, which
            // would make Add throw.
            object[] attrbs = t.GetCustomAttributes(typeof(FaultToExceptionMapAttribute), false);
            if (attrbs != null)
            {
              // A duplicate fault name makes Add throw before the flag is set. The map stays
              // part-filled, and every later call throws again.
              foreach (var attrb in attrbs)
                sMap.Add((attrb as FaultToExceptionMapAttribute).FaultType, t);
            }
          }

          sMapIntialized = true;
        }
      }
    }

    /// <summary>
    /// Create service Or Service Communication Exception
    /// </summary>
    /// <param name="ex">Input Exception</param>
    /// <returns>True, if exception created successfully</returns>
    public static bool CreateServiceOrServiceCommunicationException(Exception ex)
    {
      // Every match throws. The method returns false only when the exception is neither a mapped
      // fault nor a communication failure.
      Type type;
      if (CanTransformToServiceException(ex, out type))
      {
        // Requires a public single-string constructor on the mapped type. Only ex.Message is
        // carried over, not ex itself.
        throw Activator.CreateInstance(type, ex.Message) as ServiceException;
      }
      else if (IsServiceCommunicationException(ex) || ex as ServerCommunicationException != null)
      {
        // The message is empty and ex becomes the inner exception, so users see the
        // GetErrorDesciption text. An existing ServerCommunicationException is wrapped again, one
        // level deeper on each call.
        throw new ServerCommunicationException("", ex);
      }
      return false;
    }

    private static bool CanTransformToServiceException(Exception ex, out Type exInMap)
    {
      if (!sMapIntialized)
      {
        InitializeMap();
      }

      exInMap = null;
      if (!ex.GetType().IsGenericType || !ex.GetType().Name.Contains("FaultException"))
      {
        return false;
      }

      // Takes the simple name of the first type argument, for example "UnauthorizedResourceFault"
      // from FaultException<UnauthorizedResourceFault>.
      string faultName = ex.GetType().GetGenericArguments().FirstOrDefault()?.Name;
      if (sMap.TryGetValue(faultName, out exInMap))
      {
        if (exInMap.IsSubclassOf(typeof(ServiceException)) || exInMap.IsEquivalentTo(typeof(ServiceException)))
        {
          return true;
        }
      }
      return false;
    }

    private static bool IsServiceCommunicationException(Exception e)
    {
      // Tested before the fault check, so a type name containing both texts counts as a
      // communication failure.
      if (e.GetType().Name.Contains("ProxyGenerationException"))
      {
        return true;
      }

      // Unmapped faults stop here, so they are neither converted nor wrapped. The caller keeps the
      // original exception.
      if (e.GetType().Name.Contains("FaultException"))
      {
        return false;
      }

      // Name tests look at the runtime type's own name only. The "as" tests also match subclasses
      // of ObjectDisposedException, TimeoutException and UriFormatException.
      if (e.GetType().Name.Contains("CommunicationException") ||
          e as System.ObjectDisposedException != null ||
          e as System.TimeoutException != null ||
          e.GetType().Name.Contains("ServiceActivationException") ||
          e as System.UriFormatException != null ||
          e.GetType().Name.Contains("QuotaExceededException"))
      {
        return true;
      }
      return false;
    }
  }

  /// <summary>
  /// Service communication exception which indicates a network communication error.
  /// </summary>
  public class ServerCommunicationException : ServiceException
  {
    /// <summary>
    /// Server communication exception constructor. 
    /// </summary>
    public ServerCommunicationException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Server communication exception constructor. 
    /// </summary>
    public ServerCommunicationException()
      : base()
    { }

    /// <summary>
    /// Server communication exception constructor. 
    /// </summary>
    public ServerCommunicationException(string message)
      : base(message)
    { }

    /// <summary>
    /// Server communication exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServerCommunicationException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    /// <summary>
    /// Overridden to provide a more user-friendly description of the exception for display in the UI.
    /// </summary>
    public override string GetErrorDesciption()
    {
      // The user text for every wrapped communication failure, including timeouts and malformed
      // URIs.
      return "The server-based central model could not be accessed because of a network communication error.";
    }
  }

  /// <summary>
  /// User not authenticated exception.
  /// </summary>
  [FaultToExceptionMap("UnauthenticatedUserFault")]
  public class ServerUnauthenticatedUserException : ServiceException
  {
    /// <summary>
    /// Service exception constructor. 
    /// </summary>
    public ServerUnauthenticatedUserException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Service exception constructor. 
    /// </summary>
    public ServerUnauthenticatedUserException()
      : base()
    { }

    /// <summary>
    /// Service exception constructor. 
    /// </summary>
    public ServerUnauthenticatedUserException(string message)
      : base(message)
    { }

    /// <summary>
    /// Service exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServerUnauthenticatedUserException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    /// <summary>
    /// Overridden to provide a more user-friendly description of the exception for display in the UI.
    /// </summary>
    public override string GetErrorDesciption()
    {
      // User text for UnauthenticatedUserFault.
      return "User is not sign in to Autodesk 360.";
    }
  }

  /// <summary>
  /// Model not authorized exception.
  /// </summary>
  [FaultToExceptionMap("UnauthorizedResourceFault")]
  public class ServerUnauthorizedResourceException : ServiceException
  {
    /// <summary>
    /// Service exception constructor. 
    /// </summary>
    public ServerUnauthorizedResourceException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Service exception constructor. 
    /// </summary>
    public ServerUnauthorizedResourceException()
      : base()
    { }

    /// <summary>
    /// Service exception constructor. 
    /// </summary>
    public ServerUnauthorizedResourceException(string message)
      : base(message)
    { }

    /// <summary>
    /// Service exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServerUnauthorizedResourceException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    /// <summary>
    /// Overridden to provide a more user-friendly description of the exception for display in the UI.
    /// </summary>
    public override string GetErrorDesciption()
    {
      // User text for UnauthorizedResourceFault.
      return "User is not authorized to access the specified project.";
    }
  }

  /// <summary>
  /// Data storage service exception which indicates a server internal error. 
  /// </summary>
  public class ServerServiceInsideException : Exception
  {
    /// <summary>
    /// Data storage service inside exception constructor. 
    /// </summary>
    public ServerServiceInsideException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Data storage service inside exception constructor. 
    /// </summary>
    public ServerServiceInsideException()
      : base()
    { }

    /// <summary>
    /// Data storage service inside  exception constructor. 
    /// </summary>
    public ServerServiceInsideException(string message)
      : base(message)
    { }

    /// <summary>
    /// Data storage service inside exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServerServiceInsideException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }
}
