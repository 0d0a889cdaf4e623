namespace Autodesk.Revit.DocumentExtensions.Eventing.Events
{
  /// <summary>
  /// The connection to the model's channel failed.
  /// </summary>
  public class EventingNetworkError : EventingError
  {
  }
}
