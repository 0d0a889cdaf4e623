using System;
namespace Autodesk.Revit.CloudWorksharing.Shared
{
  /// <summary>
  /// An interface to allow Revit Sync to log for any journaling aspects of cloud worksharing to ensure that it is accessible to a user seeking
  /// support. These logs are defined in this interface to ensure messaging is standardized and easily findable within a journal file.
  /// </summary>
  public interface ICloudWorksharingJournalLogger
  {
    /// <summary>
    /// Record a "success" state of cloud worksharing.
    /// </summary>
    /// <param name="callersName">Name of method where message originates.</param>
    /// <param name="message">The status message to record.</param>
    void JournalCollaborationStatus(string callersName, string message);
    /// <summary>
    /// Record a unacceptable failure of cloud worksharing.
    /// </summary>
    /// <param name="callersName">Name of method where exception originates.</param>
    /// <param name="message">The status message to record.</param>
    /// <param name="e">The exception associated with the message.</param>
    void JournalCollaborationException(string callersName, string message, Exception e);
  }

}
