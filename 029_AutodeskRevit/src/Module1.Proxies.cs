// The module's helpers that make the proxies of the public outside-data types; the native module (Module1.cs)
// can't compile as C#, so these few build the host stand-in's proxies in managed code.
using System;
using System.Collections.Generic;
using Autodesk.Revit.Proxy.DB;
using Autodesk.Revit.Proxy.UI;

internal partial class Module1
{
  /// <summary>
  /// Builds a new proxy on each call from the data type's id, its server's id and the property
  /// dictionary, passed on as given.
  /// </summary>
  internal static ExternalDataTypeProxy gs(Guid id, Guid serverId, IDictionary<string, string> propertiesInfo)
  {
    return new ExternalDataTypeProxy(id, serverId, propertiesInfo);
  }

  /// <summary>
  /// Returns a new property-info proxy made by the parameterless constructor.
  /// </summary>
  internal static ExternalDataPropertyInfoProxy hk()
  {
    return new ExternalDataPropertyInfoProxy();
  }

  /// <summary>
  /// Takes the id's proxy, as its command-id proxy type, and wraps it in a new command proxy. The
  /// overload below starts from an existing command's proxy instead.
  /// </summary>
  internal static ExternalDataManagerCommandProxy CreateCommandProxy(Autodesk.Revit.UI.ExternalDataManagerCommandId id)
  {
    return new ExternalDataManagerCommandProxy(id.getProxyAsExternalDataManagerCommandIdProxy());
  }

  internal static ExternalDataManagerCommandProxy CreateCommandProxy(Autodesk.Revit.UI.ExternalDataManagerCommand other)
  {
    return new ExternalDataManagerCommandProxy(other.getProxy());
  }

  internal static ExternalDataManagerDataItemProxy CreateDataItemProxy(Autodesk.Revit.UI.ExternalDataManagerDataItemId id)
  {
    return new ExternalDataManagerDataItemProxy(id.getProxy());
  }

  internal static ExternalDataManagerDataItemProxy CreateDataItemProxy(Autodesk.Revit.UI.ExternalDataManagerDataItem other)
  {
    return new ExternalDataManagerDataItemProxy(other.getProxy());
  }

  /// <summary>
  /// Wraps a raw numeric id in a new id proxy.
  /// </summary>
  internal static ExternalDataManagerDataItemIdProxy CreateDataItemIdProxy(long id)
  {
    return new ExternalDataManagerDataItemIdProxy(id);
  }

  internal static ExternalDataManagerDataItemIdProxy CreateDataItemIdProxy(Autodesk.Revit.UI.ExternalDataManagerDataItemId other)
  {
    // Reads only the Id number from the other id's proxy, so the result is built exactly as the
    // long overload above builds it.
    return new ExternalDataManagerDataItemIdProxy(other.getProxy().Id);
  }

  /// <summary>
  /// Builds a tool proxy from a command id's proxy. The overload below starts from an existing
  /// tool's proxy instead.
  /// </summary>
  internal static ExternalDataManagerToolProxy CreateToolProxy(Autodesk.Revit.UI.ExternalDataManagerCommandId commandId)
  {
    return new ExternalDataManagerToolProxy(commandId.getProxyAsExternalDataManagerCommandIdProxy());
  }

  internal static ExternalDataManagerToolProxy CreateToolProxy(Autodesk.Revit.UI.ExternalDataManagerTool other)
  {
    return new ExternalDataManagerToolProxy(other.getProxy());
  }
}
