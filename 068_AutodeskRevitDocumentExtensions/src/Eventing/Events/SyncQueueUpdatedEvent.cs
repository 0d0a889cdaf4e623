namespace Autodesk.Revit.DocumentExtensions.Eventing.Events
{
  /// <summary>
  /// A model's sync queue, as it stands after it changed.
  /// </summary>
  public class SyncQueueUpdatedEvent
  {
    public Autodesk.C4R.Model.Client.DataContracts.SyncQueue.SyncQueue SyncQueue { get; set; }
  }
}
