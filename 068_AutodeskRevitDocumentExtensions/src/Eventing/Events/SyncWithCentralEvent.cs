namespace Autodesk.Revit.DocumentExtensions.Eventing.Events
{
  /// <summary>
  /// A message of a model's sync-with-central channel, as its observers receive it.
  /// </summary>
  public class SyncWithCentralEvent
  {
    public WorksharingActivityMessage Message { get; set; }
  }
}
