using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;

namespace DataStorageClient.Exceptions
{
  /// <summary>
  /// Model versioning exception, which indicates the database missing error. 
  /// </summary>
  public class ServerModelMissingException : ServerModelException
  {
    /// <summary>
    /// Model versioning exception constructor. 
    /// </summary>
    public ServerModelMissingException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Model versioning exception constructor. 
    /// </summary>
    public ServerModelMissingException()
      : base()
    { }

    /// <summary>
    /// Model versioning exception constructor. 
    /// </summary>
    public ServerModelMissingException(string message)
      : base(message)
    { }

    /// <summary>
    /// Model versioning exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServerModelMissingException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// Model versioning exception. 
  /// </summary>
  [FaultToExceptionMap("ModelFault")]
  [FaultToExceptionMap("ModelCorruptedFault")]
  [FaultToExceptionMap("PermissionSourceCorruptionFault")]
  public class CentralModelException : Exception
  {
    /// <summary>
    /// Model versioning exception constructor. 
    /// </summary>
    public CentralModelException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Model versioning exception constructor. 
    /// </summary>
    public CentralModelException()
      : base()
    { }

    /// <summary>
    /// Model versioning exception constructor. 
    /// </summary>
    public CentralModelException(string message)
      : base(message)
    { }

    /// <summary>
    /// Model versioning exception constructor. 
    /// </summary>
    [Obsolete]
    protected CentralModelException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    /// <summary>
    /// Overridden by subclasses to provide a more user-friendly description of the exception for display in the UI.
    /// </summary>
    public virtual string GetErrorDesciption()
    {
      // Shown for the three faults mapped on this class, and for subclasses without an override,
      // such as the data access token exceptions.
      return "An internal error happened on the central model, please contact the server administrator.";
    }

    /// <summary>
    /// Becomes true only after sMap is fully filled inside the lock. The unlocked check in
    /// CanTransformToCentralModelException depends on that order.
    /// </summary>
    static private bool sMapIntialized = false;
    /// <summary>
    /// Keys are fault detail class names and values are exception types. The map also serves as the
    /// lock object, and it is separate from the ServiceException map.
    /// </summary>
    static private Dictionary<string, Type> sMap = new Dictionary<string, Type>();
    /// <summary>
    /// Only the executing assembly is scanned, so subclasses declared in other assemblies never get
    /// entries. The sequence is lazy and is walked once per InitializeMap call.
    /// </summary>
    static IEnumerable<Type> FindAllDerivedExceptionTypesAndSelf()
    {
      var allTypes = Assembly.GetExecutingAssembly().GetTypes();

      foreach (var t in allTypes)
      {
        // IsSubclassOf is transitive, so grandchildren such as
        // CentralModelAccessContentionRetryDismissedException are included. It is false for the
        // type itself.
        if (t.IsSubclassOf(typeof(CentralModelException)))
        {
          yield return t;
        }
      }

      // The base is yielded separately because IsSubclassOf skips it. Without this line,
      // ModelFault, ModelCorruptedFault and PermissionSourceCorruptionFault would have no entry.
      yield return typeof(CentralModelException);
    }

    private static void InitializeMap()
    {
      // Concurrent first callers queue here, so the map is built by one thread at a time.
      lock (sMap)
      {
        // Checked again inside the lock. A thread that waited for the lock finds the map built and
        // skips the rebuild, which would otherwise throw on duplicate keys.
        if (!sMapIntialized)
        {
          foreach (Type t in FindAllDerivedExceptionTypesAndSelf())
          {
            // inherit is false, so a subclass does not pick up its base's fault names. If
            // inherited names were included, the retry-dismissed class would add
            // ModelAccessContentionFault a second time. Classes without the attribute, such as
            // CheckoutElementsRequestTooLargeException, add no entry.
            object[] attrbs = t.GetCustomAttributes(typeof(FaultToExceptionMapAttribute), false);
            if (attrbs != null)
            {
              // Each fault name may appear on only one class. A duplicate makes Add throw before
              // the flag is set, which leaves the map part-filled, so every later call repeats the
              // first Add and throws again.
              foreach (var attrb in attrbs)
                sMap.Add((attrb as FaultToExceptionMapAttribute).FaultType, t);
            }
          }

          // Set last, so the flag never claims a map that is still being filled.
          sMapIntialized = true;
        }
      }
    }

    /// <summary>
    /// Create service Or Service Communication Exception
    /// </summary>
    /// <param name="ex">Input Exception</param>
    /// <returns>True, if exception created successfully</returns>
    public static bool CreateCentralModelException(Exception ex)
    {
      // Every match throws, so this method only ever returns false. Callers rethrow or handle the
      // original exception when it returns.
      Type type;
      if (CanTransformToCentralModelException(ex, out type))
      {
        // Uses the public single-string constructor, which every mapped class must keep or this
        // call throws. Only ex.Message is carried over, and ex itself is not kept as inner. For
        // example, FaultException<ModelAccessDeniedFault> becomes
        // CentralModelAccessDeniedException with the same message.
        throw Activator.CreateInstance(type, ex.Message) as CentralModelException;
      }

      // Tried only after the fault lookup misses. ServerModelMissingException is not a fault type,
      // so it is converted here by type, and the result has no message and no inner exception.
      if (ex is ServerModelMissingException)
      {
        throw new CentralModelMissingException();
      }
      return false;
    }

    private static bool CanTransformToCentralModelException(Exception ex, out Type exInMap)
    {
      // An unlocked fast path. InitializeMap checks the flag again under the lock.
      if (!sMapIntialized)
      {
        InitializeMap();
      }

      exInMap = null;
      // Matching is by name, so any generic type whose name contains FaultException qualifies,
      // whatever its namespace. A non-generic FaultException returns false.
      if (!ex.GetType().IsGenericType || !ex.GetType().Name.Contains("FaultException"))
      {
        return false;
      }

      // Takes the simple name of the first type argument, with no namespace. For example,
      // FaultException<ModelMissingFault> gives "ModelMissingFault" and maps to
      // CentralModelMissingException. A generic type always has an argument, so the name passed to
      // TryGetValue is not null.
      string faultName = ex.GetType().GetGenericArguments().FirstOrDefault()?.Name;
      if (sMap.TryGetValue(faultName, out exInMap))
      {
        // Every value in this map is CentralModelException or a subclass, because only that
        // hierarchy fills it.
        if (exInMap.IsSubclassOf(typeof(CentralModelException)) || exInMap.IsEquivalentTo(typeof(CentralModelException)))
        {
          return true;
        }
      }
      // Reached for faults mapped only in the ServiceException map, such as ServiceFault, and for
      // faults with no mapping at all.
      return false;
    }
  }

  /// <summary>
  /// A custom exception to indicate the file is already existed.
  /// </summary>
  public class CentralModelAlreadyExistsException : Exception
  {
    /// <summary>
    /// Model versioning exception constructor. 
    /// </summary>
    public CentralModelAlreadyExistsException()
      : base()
    { }

    /// <summary>
    /// Model versioning exception constructor. 
    /// </summary>
    public CentralModelAlreadyExistsException(string errMsg)
      : base(errMsg)
    { }

    /// <summary>
    /// Model versioning exception constructor. 
    /// </summary>
    public CentralModelAlreadyExistsException(string message, Exception innerException)
      : base(message, innerException)
    { }

    /// <summary>
    /// Model versioning exception constructor. 
    /// </summary>
    [Obsolete]
    protected CentralModelAlreadyExistsException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// A custom exception to indicate the model name breaks the naming convention.
  /// </summary>
  public class ModelNameBreaksConventionException : Exception
  {
    /// <summary>
    /// Model name breaks convention exception constructor. 
    /// </summary>
    public ModelNameBreaksConventionException()
      : base()
    { }

    /// <summary>
    /// Model name breaks convention exception constructor. 
    /// </summary>
    public ModelNameBreaksConventionException(string errMsg)
      : base(errMsg)
    { }

    /// <summary>
    /// Model name breaks convention exception constructor. 
    /// </summary>
    public ModelNameBreaksConventionException(string message, Exception innerException)
      : base(message, innerException)
    { }

    /// <summary>
    /// Model name breaks convention exception constructor. 
    /// </summary>
    [Obsolete]
    protected ModelNameBreaksConventionException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// A custom exception to indicate the destination path already exists.
  /// </summary>
  public class DestinationPathExistsException : Exception
  {
    /// <summary>
    /// Destination path exists exception constructor. 
    /// </summary>
    public DestinationPathExistsException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Destination path exists exception constructor. 
    /// </summary>
    public DestinationPathExistsException()
      : base()
    { }

    /// <summary>
    /// Destination path exists exception constructor. 
    /// </summary>
    public DestinationPathExistsException(string message)
      : base(message)
    { }

    /// <summary>
    /// Destination path exists exception constructor. 
    /// </summary>
    [Obsolete]
    protected DestinationPathExistsException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// Model access denied exception. 
  /// </summary>
  [FaultToExceptionMap("ModelAccessDeniedFault")]
  public class CentralModelAccessDeniedException : CentralModelException
  {
    /// <summary>
    /// Model access denied exception with message and inner exception
    /// </summary>
    public CentralModelAccessDeniedException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Model access denied exception constructor. 
    /// </summary>
    public CentralModelAccessDeniedException()
      : base()
    { }

    /// <summary>
    /// Model access denied exception constructor. 
    /// </summary>
    public CentralModelAccessDeniedException(string message)
      : base(message)
    { }

    /// <summary>
    /// Model access denied exception constructor. 
    /// </summary>
    [Obsolete]
    protected CentralModelAccessDeniedException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    /// <returns>Error description</returns>
    public override string GetErrorDesciption()
    {
      // User text for ModelAccessDeniedFault. The Message carries the server's own fault text.
      return "Access to the central model was denied. A possible reason is because the model was under maintenance.";
    }
  }

  /// <summary>
  /// Model access contention exception. 
  /// </summary>
  [FaultToExceptionMap("ModelAccessContentionFault")]
  public class CentralModelAccessContentionException : CentralModelException
  {
    /// <summary>
    /// Model access contention exception with message and inner exception
    /// </summary>
    public CentralModelAccessContentionException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Model access contention exception constructor. 
    /// </summary>
    public CentralModelAccessContentionException()
      : base()
    { }

    /// <summary>
    /// Model access contention exception constructor. 
    /// </summary>
    public CentralModelAccessContentionException(string message)
      : base(message)
    { }

    /// <summary>
    /// Model access contention exception constructor. 
    /// </summary>
    [Obsolete]
    protected CentralModelAccessContentionException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    /// <returns>Error description</returns>
    public override string GetErrorDesciption()
    {
      // A catch for this type also receives CentralModelAccessContentionRetryDismissedException,
      // which replaces this text with its own.
      return "The central model is being accessed by another client.";
    }
  }

  /// <summary>
  /// Fault type for a model access contention whose retry was dismissed.
  /// </summary>
  public class ModelAccessContentionRetryDismissedFault
  {
    /// <summary>
    /// Fault constructor.
    /// </summary>
    public ModelAccessContentionRetryDismissedFault()
    { }
  }

  /// <summary>
  /// Model access contention retry dismissed exception. 
  /// </summary>
  [FaultToExceptionMap("ModelAccessContentionRetryDismissedFault")]
  public class CentralModelAccessContentionRetryDismissedException : CentralModelAccessContentionException
  {
    /// <summary>
    /// Model access contention retry denied exception with message and inner exception
    /// </summary>
    public CentralModelAccessContentionRetryDismissedException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Model access contention retry denied  exception constructor. 
    /// </summary>
    public CentralModelAccessContentionRetryDismissedException()
      : base()
    { }

    /// <summary>
    /// Model access contention retry denied  exception constructor. 
    /// </summary>
    public CentralModelAccessContentionRetryDismissedException(string message)
      : base(message)
    { }

    /// <summary>
    /// Model access contention retry dismissed  exception constructor. 
    /// </summary>
    [Obsolete]
    protected CentralModelAccessContentionRetryDismissedException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
    
    /// <returns>Error description</returns>
    public override string GetErrorDesciption()
    {
      // This type derives from the contention exception, so handlers must catch it before the base
      // type to treat a dismissed retry differently.
      return "The central model is being accessed by another client, and the user dismisses the retry.";
    }
  }

  /// <summary>
  /// Model data access token expired exception. 
  /// </summary>
  [FaultToExceptionMap("ModelDataAccessTokenExpiredFault")]
  public class CentralModelDataAccessTokenExpiredException : CentralModelException
  {
    /// <summary>
    /// Model data access token expired exception constructor. 
    /// </summary>
    public CentralModelDataAccessTokenExpiredException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Model data access token expired exception constructor. 
    /// </summary>
    public CentralModelDataAccessTokenExpiredException()
      : base()
    { }

    /// <summary>
    /// Model data access token expired exception constructor. 
    /// </summary>
    public CentralModelDataAccessTokenExpiredException(string message)
      : base(message)
    { }

    /// <summary>
    /// Model data access token expired exception constructor. 
    /// </summary>
    [Obsolete]
    protected CentralModelDataAccessTokenExpiredException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// Model data access token invalid exception. 
  /// </summary>
  [FaultToExceptionMap("ModelDataAccessTokenInvalidFault")]
  public class CentralModelDataAccessTokenInvalidException : CentralModelException
  {
    /// <summary>
    /// Model data access token invalid exception constructor. 
    /// </summary>
    public CentralModelDataAccessTokenInvalidException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Model data access token invalid exception constructor. 
    /// </summary>
    public CentralModelDataAccessTokenInvalidException()
      : base()
    { }

    /// <summary>
    /// Model data access token invalid exception constructor. 
    /// </summary>
    public CentralModelDataAccessTokenInvalidException(string message)
      : base(message)
    { }

    /// <summary>
    /// Model data access token invalid exception constructor. 
    /// </summary>
    [Obsolete]
    protected CentralModelDataAccessTokenInvalidException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// Model has new version exception. 
  /// </summary>
  [FaultToExceptionMap("ModelHasNewVersionFault")]
  public class CentralModelHasNewVersionException : CentralModelException
  {
    /// <summary>
    /// Model has new version exception constructor. 
    /// </summary>
    public CentralModelHasNewVersionException()
      : base()
    { }

    /// <summary>
    /// Model has new version exception constructor. 
    /// </summary>
    public CentralModelHasNewVersionException(string message)
      : base(message)
    { }

    /// <summary>
    /// Model has new version exception with message and inner exception
    /// </summary>
    public CentralModelHasNewVersionException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Model has new version exception constructor. 
    /// </summary>
    [Obsolete]
    public CentralModelHasNewVersionException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// Model version archived exception. 
  /// </summary>
  public class CentralModelVersionArchivedException : CentralModelException
  {
    /// <summary>
    /// Model version archived exception constructor.
    /// </summary>
    public CentralModelVersionArchivedException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Model version archived exception constructor. 
    /// </summary>
    public CentralModelVersionArchivedException()
      : base()
    { }

    /// <summary>
    /// Model version archived exception constructor. 
    /// </summary>
    public CentralModelVersionArchivedException(string message)
      : base(message)
    { }

    /// <summary>
    /// Model version archived exception constructor. 
    /// </summary>
    [Obsolete]
    protected CentralModelVersionArchivedException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    /// <summary>
    /// The error desciption.
    /// </summary>
    /// <returns>string</returns>
    public override string GetErrorDesciption()
    {
      // This class has no FaultToExceptionMap attribute, so the fault mapping never produces it.
      // It arises only where code throws it directly.
      return "Local model's base version has been archived in the central model.";
    }
  }

  /// <summary>
  /// Model incompatible relinquish exception. 
  /// </summary>
  [FaultToExceptionMap("ModelIncompatibleRelinquishFault")]
  public class CentralModelIncompatibleRelinquishException : CentralModelException
  {
    /// <summary>
    /// Model incompatible relinquish exception constructor. 
    /// </summary>
    public CentralModelIncompatibleRelinquishException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Model incompatible relinquish exception constructor. 
    /// </summary>
    public CentralModelIncompatibleRelinquishException()
      : base()
    { }

    /// <summary>
    /// Model incompatible relinquish exception constructor. 
    /// </summary>
    public CentralModelIncompatibleRelinquishException(string message)
      : base(message)
    { }

    /// <summary>
    /// Model incompatible relinquish exception constructor. 
    /// </summary>
    [Obsolete]
    protected CentralModelIncompatibleRelinquishException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    /// <summary>
    /// Overridden to provide a more user-friendly description of the exception for display in the UI.
    /// </summary>
    public override string GetErrorDesciption()
    {
      // User text for ModelIncompatibleRelinquishFault.
      return "The local model's elements have been relinquished.";
    }
  }

  /// <summary>
  /// Model incompatible rollback exception. 
  /// </summary>
  [FaultToExceptionMap("ModelIncompatibleRollbackFault")]
  public class CentralModelIncompatibleRollbackException : CentralModelException
  {
    /// <summary>
    /// Model incompatible rollback exception constructor. 
    /// </summary>
    public CentralModelIncompatibleRollbackException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Model incompatible rollback exception constructor. 
    /// </summary>
    public CentralModelIncompatibleRollbackException()
      : base()
    { }

    /// <summary>
    /// Model incompatible rollback exception constructor. 
    /// </summary>
    public CentralModelIncompatibleRollbackException(string message)
      : base(message)
    { }

    /// <summary>
    /// Model incompatible rollback exception constructor. 
    /// </summary>
    [Obsolete]
    protected CentralModelIncompatibleRollbackException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    /// <summary>
    /// Overridden to provide a more user-friendly description of the exception for display in the UI.
    /// </summary>
    public override string GetErrorDesciption()
    {
      // This is the same text as the STC-without-save exception, so the UI cannot tell the two
      // apart. Use the exception type to distinguish them.
      return "The local model is incompatible with the central model.";
    }
  }

  /// <summary>
  /// Exceptions thrown based on central model's response
  /// </summary>
  [FaultToExceptionMap("ModelIncompatibleSTCWithoutSaveFault")]
  public class CentralModelIncompatibleSTCWithoutSaveException : CentralModelException
  {
    /// <summary>
    /// Model incompatible STC without save exception constructor. 
    /// </summary>
    public CentralModelIncompatibleSTCWithoutSaveException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Model incompatible STC without save exception constructor. 
    /// </summary>
    public CentralModelIncompatibleSTCWithoutSaveException()
      : base()
    { }

    /// <summary>
    /// Model incompatible STC without save exception constructor. 
    /// </summary>
    public CentralModelIncompatibleSTCWithoutSaveException(string message)
      : base(message)
    { }

    /// <summary>
    /// Model incompatible STC without save exception constructor. 
    /// </summary>
    [Obsolete]
    protected CentralModelIncompatibleSTCWithoutSaveException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    /// <summary>
    /// Overridden to provide a more user-friendly description of the exception for display in the UI.
    /// </summary>
    public override string GetErrorDesciption()
    {
      // This is the same text as the rollback exception, so the UI cannot tell the two apart. Use
      // the exception type to distinguish them.
      return "The local model is incompatible with the central model.";
    }
  }

  /// <summary>
  /// Model missing exception. 
  /// </summary>
  [FaultToExceptionMap("ModelMissingFault")]
  public class CentralModelMissingException : CentralModelException
  {
    /// <summary>
    /// Model missing exception constructor. 
    /// </summary>
    public CentralModelMissingException(string errMsg, Exception innerException)
          : base(errMsg, innerException)
    { }

    /// <summary>
    /// Model missing exception constructor. 
    /// </summary>
    public CentralModelMissingException()
      : base()
    { }

    /// <summary>
    /// Model missing exception constructor. 
    /// </summary>
    public CentralModelMissingException(string message)
      : base(message)
    { }

    /// <summary>
    /// Model missing exception constructor. 
    /// </summary>
    [Obsolete]
    protected CentralModelMissingException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    /// <summary>
    /// Overridden to provide a more user-friendly description of the exception for display in the UI.
    /// </summary>
    public override string GetErrorDesciption()
    {
      // The conversion from ServerModelMissingException throws this with an empty default message,
      // so this text is what the user sees.
      return "The central model is missing.";
    }
  }

  /// <summary>
  /// Http Exception for oversize put requests. This is a custom exception used to indicate that the server
  /// is unable to process the request because the request body is too large, which likely means the user
  /// needs to break up their sync/relinquish request to the server into multiple calls.
  /// </summary>
  public class CheckoutElementsRequestTooLargeException : CentralModelException
  {
    /// <summary>
    /// CheckoutElementsRequestTooLargeException constructor. 
    /// </summary>
    public CheckoutElementsRequestTooLargeException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// CheckoutElementsRequestTooLargeException constructor. 
    /// </summary>
    public CheckoutElementsRequestTooLargeException()
      : base()
    { }

    /// <summary>
    /// CheckoutElementsRequestTooLargeException constructor. 
    /// </summary>
    public CheckoutElementsRequestTooLargeException(string message)
      : base(message)
    { }

    /// <summary>
    /// CheckoutElementsRequestTooLargeException constructor. 
    /// </summary>
    [Obsolete]
    protected CheckoutElementsRequestTooLargeException(SerializationInfo info, StreamingContext context)
          : base(info, context)
    { }
  }

  /// <summary>
  /// Editing Permission not found exception. 
  /// </summary>
  public class EditingPermissionNotFoundException : CentralModelException
  {
    /// <summary>
    /// Editing permission not found exception constructor. 
    /// </summary>
    public EditingPermissionNotFoundException(string errMsg, Exception innerException)
          : base(errMsg, innerException)
    { }

    /// <summary>
    /// Editing permission not found exception constructor. 
    /// </summary>
    public EditingPermissionNotFoundException()
      : base()
    { }

    /// <summary>
    /// Editing permission not found exception constructor. 
    /// </summary>
    public EditingPermissionNotFoundException(string message)
      : base(message)
    { }

    /// <summary>
    /// Editing permission not found exception constructor. 
    /// </summary>
    [Obsolete]
    protected EditingPermissionNotFoundException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// Data Storage server model corrupted exception. 
  /// </summary>
  public class ServerModelCorruptedException : ServerModelException
  {
    /// <summary>
    /// Model corrupted exception constructor. 
    /// </summary>
    public ServerModelCorruptedException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Model corrupted exception constructor. 
    /// </summary>
    public ServerModelCorruptedException()
      : base()
    { }

    /// <summary>
    /// Model corrupted exception constructor. 
    /// </summary>
    public ServerModelCorruptedException(string message)
      : base(message)
    { }

    /// <summary>
    /// Model corrupted exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServerModelCorruptedException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// Data Storage server model exception. 
  /// </summary>
  public class ServerModelException : Exception
  {
    /// <summary>
    /// Server exception constructor. 
    /// </summary>
    public ServerModelException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Server exception constructor. 
    /// </summary>
    public ServerModelException()
      : base()
    { }

    /// <summary>
    /// Server exception constructor. 
    /// </summary>
    public ServerModelException(string message)
      : base(message)
    { }

    /// <summary>
    /// Server exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServerModelException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// Data Storage server data exception. 
  /// </summary>
  public class ServerDataException : Exception
  {
    /// <summary>
    /// Server data exception constructor. 
    /// </summary>
    public ServerDataException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Server data exception constructor. 
    /// </summary>
    public ServerDataException()
      : base()
    { }

    /// <summary>
    /// Server data exception constructor. 
    /// </summary>
    public ServerDataException(string message)
      : base(message)
    { }

    /// <summary>
    /// Server data exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServerDataException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// Exception which indicates a server command was skipped. 
  /// </summary>
  public class ServerCommandSkippedException : Exception
  {
    /// <summary>
    /// Server command skipped exception constructor. 
    /// </summary>
    public ServerCommandSkippedException()
      : base()
    { }

    /// <summary>
    /// Server command skipped exception constructor. 
    /// </summary>
    public ServerCommandSkippedException(string message)
      : base(message)
    { }

    /// <summary>
    /// Server command skipped exception constructor. 
    /// </summary>
    public ServerCommandSkippedException(string message, Exception innerException)
      : base(message, innerException)
    { }

    /// <summary>
    /// Server command skipped exception constructor. 
    /// </summary>
    [Obsolete]
    protected ServerCommandSkippedException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// Exception when trying to keep ownership of permissions and something went wrong.
  /// </summary>
  [FaultToExceptionMap("PermissionsKeepOwnershipFailedFault")]
  public class PermissionsKeepOwnershipFailedException : CentralModelException
  {
    /// <summary>
    /// Permissions keep ownership failed exception constructor. 
    /// </summary>
    public PermissionsKeepOwnershipFailedException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Permissions keep ownership failed exception constructor. 
    /// </summary>
    public PermissionsKeepOwnershipFailedException()
      : base()
    { }

    /// <summary>
    /// Permissions keep ownership failed exception constructor. 
    /// </summary>
    public PermissionsKeepOwnershipFailedException(string message)
      : base(message)
    { }

    /// <summary>
    /// Permissions keep ownership failed exception constructor. 
    /// </summary>
    [Obsolete]
    protected PermissionsKeepOwnershipFailedException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }
  }

  /// <summary>
  /// Insufficient resources exception.
  /// </summary>
  public class InsufficientResourcesException : Exception
  {
    /// <summary>
    /// Insufficient resources exception constructor.
    /// </summary>
    public InsufficientResourcesException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Insufficient resources exception constructor.
    /// </summary>
    public InsufficientResourcesException(string errMsg)
      : base(errMsg)
    { }

    /// <summary>
    /// Insufficient resources exception constructor.
    /// </summary>
    public InsufficientResourcesException()
      : base()
    { }
  }
}
