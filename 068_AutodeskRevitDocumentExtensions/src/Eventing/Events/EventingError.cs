namespace Autodesk.Revit.DocumentExtensions.Eventing.Events
{
  /// <summary>
  /// Why a model's events stopped coming.
  /// </summary>
  public abstract class EventingError
  {
  }
}
