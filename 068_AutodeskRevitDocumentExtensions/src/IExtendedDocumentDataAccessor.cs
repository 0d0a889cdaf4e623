using System;

namespace Autodesk.Revit.DocumentExtensions
{
  /// <summary>
  /// Data kept per model, by model GUID and data key.
  /// </summary>
  public interface IExtendedDocumentDataAccessor
  {
    TData Get<TData>(Guid modelGuid, string dataKey) where TData : class;

    TData GetOrAddData<TData>(Guid modelGuid, string dataKey, Func<string, TData> createData) where TData : class;

    void Remove(Guid modelGuid, string dataKey);
  }
}
