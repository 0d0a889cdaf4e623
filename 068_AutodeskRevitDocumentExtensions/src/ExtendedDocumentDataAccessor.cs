/*
 * Holds arbitrary objects for each model in a process-wide two-level concurrent map from model
 * Guid to data key to value, with typed lookup, lazy creation and removal of single entries.
 */
using System;
using System.Collections.Concurrent;

namespace Autodesk.Revit.DocumentExtensions
{
  public class ExtendedDocumentDataAccessor : IExtendedDocumentDataAccessor
  {
    /// <summary>
    /// Static, so every instance of the accessor reads and writes the same data.
    /// </summary>
    private static ConcurrentDictionary<Guid, ConcurrentDictionary<string, Object>> _allModelDataDict =
      new ConcurrentDictionary<Guid, ConcurrentDictionary<string, object>>();

    public TData Get<TData>(Guid modelGuid, string dataKey) where TData : class
    {
      if (!_allModelDataDict.TryGetValue(modelGuid, out var thisModelDataDict))
      {
        return default;
      }

      if (!thisModelDataDict.TryGetValue(dataKey, out var getData))
      {
        return default;
      }

      // Returns null when the model or key is missing, or when the stored object is not a TData.
      return getData as TData;
    }

    public TData GetOrAddData<TData>(Guid modelGuid, string dataKey, Func<string, TData> createData)
      where TData : class
    {
      var thisModelDataDict = _allModelDataDict.GetOrAdd(modelGuid, new ConcurrentDictionary<string, object>());
      // createData receives dataKey and runs only when the key is not yet present.
      var getData = thisModelDataDict.GetOrAdd(dataKey, createData);
      return getData as TData;
    }

    public void Remove(Guid modelGuid, string dataKey)
    {
      // Drops only the data stored under dataKey for the model.
      if (_allModelDataDict.TryGetValue(modelGuid, out var thisModelDataDict))
      {
        thisModelDataDict.TryRemove(dataKey, out _);
      }
    }
  }
}
