namespace Autodesk.Revit.DocumentExtensions.Eventing.Events
{
  /// <summary>
  /// A user synchronizing a model with central, or done with it.
  /// </summary>
  public class ModelSyncActivity : WorksharingActivity
  {
    public ModelSyncState State { get; set; }
  }
}
