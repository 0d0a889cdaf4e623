using System.Threading.Tasks;

namespace Autodesk.Revit.DocumentExtensions.Eventing
{
  /// <summary>
  /// Tells the others on a model whether this user is synchronizing with central.
  /// </summary>
  public interface ISyncWithCentrralEventEmitter
  {
    Task EmitAsync(bool isSyncInProgress);
  }
}
