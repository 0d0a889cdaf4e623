namespace Autodesk.Revit.DocumentExtensions.Eventing.Events
{
  /// <summary>
  /// A model's sync-with-central state: as one user's message tells it (Syncing, Synced), and as the
  /// observers sum it up over all users (Unknown, Idle, SyncCompleted, InSync, SomeOneSyncing).
  /// </summary>
  public enum ModelSyncState
  {
    Unknown,
    Idle,
    Syncing,
    Synced,
    SyncCompleted,
    InSync,
    SomeOneSyncing
  }
}
