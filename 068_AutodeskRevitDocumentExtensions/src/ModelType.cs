namespace Autodesk.Revit.DocumentExtensions
{
  /// <summary>
  /// Where a document's central model lives; each type has its own eventing providers.
  /// </summary>
  public enum ModelType
  {
    Local,
    Cloud,
    SingleUser
  }
}
