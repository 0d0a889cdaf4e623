namespace Autodesk.Revit.DocumentExtensions
{
  /// <summary>
  /// Services looked up by a key, such as one eventing providers factory per model type.
  /// </summary>
  public interface IServiceDictionary<TKey, TService>
  {
    TService this[TKey key] { get; }

    void Add(TKey key, TService service);
  }
}
