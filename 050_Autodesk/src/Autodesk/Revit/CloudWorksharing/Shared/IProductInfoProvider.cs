namespace Autodesk.Revit.CloudWorksharing.Shared
{
  /// <summary>
  /// Gets the User Agent for the current host.
  /// </summary>
  public interface IProductInfoProvider
  {
    string GetUserAgent();
  }
}
