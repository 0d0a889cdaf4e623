namespace Autodesk.Revit.DocumentExtensions.Eventing.Events
{
  /// <summary>
  /// The model's channel is no longer available.
  /// </summary>
  public class EventingChannelExpiredError : EventingError
  {
  }
}
