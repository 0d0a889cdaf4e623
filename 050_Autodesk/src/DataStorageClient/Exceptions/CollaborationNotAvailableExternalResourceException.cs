using System;
using System.Runtime.Serialization;

namespace DataStorageClient.Exceptions
{
  /// <summary>
  /// Service communication exception which indicates the server is unavailable because an external service is down.
  /// </summary>
  public class CollaborationNotAvailableExternalResourceException : ServiceException
  {
    /// <summary>
    /// Collaboration not available exception constructor. 
    /// </summary>
    public CollaborationNotAvailableExternalResourceException(string errMsg, Exception innerException)
      : base(errMsg, innerException)
    { }

    /// <summary>
    /// Collaboration not available exception constructor. 
    /// </summary>
    public CollaborationNotAvailableExternalResourceException()
      : base()
    { }

    /// <summary>
    /// Collaboration not available exception constructor. 
    /// </summary>
    public CollaborationNotAvailableExternalResourceException(string message)
      : base(message)
    { }

    /// <summary>
    /// Collaboration not available exception constructor. 
    /// </summary>
    [Obsolete]
    protected CollaborationNotAvailableExternalResourceException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    /// <summary>
    /// Overridden to provide a more user-friendly description of the exception for display in the UI.
    /// </summary>
    public override string GetErrorDesciption()
    {
      // This class has no FaultToExceptionMap attribute, so
      // CreateServiceOrServiceCommunicationException never produces it. It is thrown directly, and
      // handlers for ServiceException also receive it.
      return "The Autodesk Collaboration for Revit service is not available at this time because of an external resource. Later manual retry is recommended.";
    }
  }
}
