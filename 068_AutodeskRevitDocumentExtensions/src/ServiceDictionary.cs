/*
 * Maps keys to service instances filled through Add, which throws on a duplicate key just as
 * Dictionary.Add does.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Autodesk.Revit.DocumentExtensions
{
  /// <summary>
  /// A simple dictionary for service lookup. 
  /// </summary>
  public class ServiceDictionary<TKey, TService> : IServiceDictionary<TKey, TService>
  {
    private readonly Dictionary<TKey, TService> _services = new Dictionary<TKey, TService>();

    public TService this[TKey modelType]
    {
      get
      {
        // A missing key raises NotImplementedException naming the service type and key, rather
        // than KeyNotFoundException.
        if (!_services.ContainsKey(modelType))
        {
          throw new NotImplementedException($"{typeof(TService).Name} for {modelType} is not implemented.");
        }

        return _services[modelType];
      }
    }

    public void Add(TKey key, TService service)
    {
      _services.Add(key, service);
    }
  }
}
