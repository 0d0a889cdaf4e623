namespace Autodesk.Revit.CloudWorksharing.Shared
{
  /// <summary>
  /// A client (wrapper) for creating an actual client class for communicating with the cloud server.
  /// </summary>
  public interface ICloudWorksharingClientProvider<out T>
  {
    /// <summary>
    /// Create the client to communicate with the cloud server.
    /// </summary>
    /// <param name="region">A region that the client should reference when communicating with a server.</param>
    /// <returns>The client appropriate for communicating with the server.</returns>
    T GetClient(string region);
  }
}
