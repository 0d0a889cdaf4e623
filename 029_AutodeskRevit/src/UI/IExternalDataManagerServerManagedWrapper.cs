/*
 * Bridges native calls to a managed IExternalDataManagerServer and to its IManageLinkServerBase
 * extension. Each proxy class casts its native wrapper to the expected type and passes it to its
 * base. Each managed wrapper keeps the managed instance in the base's m_managedInstance. Every
 * callback converts its proxy arguments to public types through Module1, calls the managed server,
 * and converts any list result back to proxy types before returning. Once create() has run, the
 * creator is registered in MapOfManagedWrapperCreators under the interface type, and from then on
 * it builds a managed wrapper for any object that implements that interface.
 */
using System;
using System.Runtime.InteropServices;

namespace Autodesk.Revit.UI
{
/// <summary>
/// Managed face of a data-manager server that lives behind a native wrapper.
/// </summary>
internal class IExternalDataManagerServerProxy : Autodesk.Revit.DB.ExternalService.IExternalServerProxy, Autodesk.Revit.UI.IExternalDataManagerServer
{
  /// <summary>
  /// The as cast hands null to the base constructor when pNativeWrapper is not an
  /// IExternalDataManagerServerNativeWrapper.
  /// </summary>
  internal IExternalDataManagerServerProxy(
    object pNativeWrapper)
    : base(pNativeWrapper as Autodesk.Revit.Proxy.UI.IExternalDataManagerServerNativeWrapper)
  {
  }

  /// <summary>
  /// Returns the base's proxy typed as the data-manager native wrapper, or null when the proxy is
  /// of another type.
  /// </summary>
  internal Autodesk.Revit.Proxy.UI.IExternalDataManagerServerNativeWrapper getProxyAsIExternalDataManagerServerBase()
  {
    return base.getProxy() as Autodesk.Revit.Proxy.UI.IExternalDataManagerServerNativeWrapper;
  }
}

/// <summary>
/// Lets native code call a managed IExternalDataManagerServer through the proxy-side base
/// interface.
/// </summary>
internal class IExternalDataManagerServerManagedWrapper : Autodesk.Revit.DB.ExternalService.IExternalServerManagedWrapper, Autodesk.Revit.Proxy.UI.IExternalDataManagerServerBase
{
  /// <summary>
  /// The base keeps the instance, and getManagedIExternalDataManagerServer reads it back for every
  /// callback.
  /// </summary>
  internal IExternalDataManagerServerManagedWrapper(
    Autodesk.Revit.UI.IExternalDataManagerServer managedInstance)
    : base(managedInstance)
  {
  }

  public virtual string GetTitle()
  {
    string title = getManagedIExternalDataManagerServer().GetTitle();
    // KeepAlive keeps this wrapper reachable until the managed call has returned, so it cannot be
    // collected while that call runs; every callback below ends the same way.
    GC.KeepAlive(this);
    return title;
  }

  public virtual System.Collections.Generic.IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemProxy> GetData(
    Autodesk.Revit.Proxy.DB.DocumentProxy document)
  {
    System.Collections.Generic.IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemProxy> dataItems = null;
    Autodesk.Revit.DB.Document doc = null;
    // The managed GetData takes a public Document, so the document proxy is converted first.
    Module1.ConvertDocumentProxyToPublic(document, ref doc);
    System.Collections.Generic.IList<Autodesk.Revit.UI.ExternalDataManagerDataItem> managedDataItems = getManagedIExternalDataManagerServer().GetData(doc);
    dataItems = null;
    // Converts the server's items back to proxy items. The default tag value carries no data, only
    // its type.
    Module1.ConvertDataItemListToProxy(managedDataItems, ref dataItems, default(_api_publictype_tag_ilist));
    GC.KeepAlive(this);
    return dataItems;
  }

  /// <summary>
  /// The same round trip as GetData but without a document: the server's command ids become proxy
  /// ids.
  /// </summary>
  public virtual System.Collections.Generic.IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy> GetCommandsForAdd()
  {
    System.Collections.Generic.IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy> commandIds = null;
    System.Collections.Generic.IList<Autodesk.Revit.UI.ExternalDataManagerCommandId> managedCommandIds = getManagedIExternalDataManagerServer().GetCommandsForAdd();
    commandIds = null;
    Module1.ConvertCommandIdToProxy(managedCommandIds, ref commandIds, default(_api_publictype_tag_ilist));
    GC.KeepAlive(this);
    return commandIds;
  }

  /// <summary>
  /// Converts the document, the command id and the selected item ids to public form, in that order,
  /// then forwards them; nothing is returned to the native caller.
  /// </summary>
  public virtual void OnCommand(
    Autodesk.Revit.Proxy.DB.DocumentProxy document,
    Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy commandId,
    System.Collections.Generic.IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy> dataIds)
  {
    System.Collections.Generic.IList<Autodesk.Revit.UI.ExternalDataManagerDataItemId> managedDataIds = null;
    Autodesk.Revit.UI.ExternalDataManagerCommandId managedCommandId = null;
    Autodesk.Revit.DB.Document doc = null;
    Module1.ConvertDocumentProxyToPublic(document, ref doc);
    Module1.ConvertCommandIdProxyToPublic(commandId, ref managedCommandId);
    managedDataIds = null;
    Module1.ConvertDataItemIdListToPublic(dataIds, ref managedDataIds, default(_api_publictype_tag_ilist));
    getManagedIExternalDataManagerServer().OnCommand(doc, managedCommandId, managedDataIds);
    GC.KeepAlive(this);
  }

  /// <summary>
  /// MarshalAs U1 hands the server's answer to native callers as a one-byte bool.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  public virtual bool IsCommandEnabled(
    Autodesk.Revit.Proxy.DB.DocumentProxy document,
    Autodesk.Revit.Proxy.UI.ExternalDataManagerCommandIdProxy commandId,
    System.Collections.Generic.IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy> dataIds)
  {
    System.Collections.Generic.IList<Autodesk.Revit.UI.ExternalDataManagerDataItemId> managedDataIds = null;
    Autodesk.Revit.UI.ExternalDataManagerCommandId managedCommandId = null;
    bool enabled;
    Autodesk.Revit.DB.Document doc = null;
    Module1.ConvertDocumentProxyToPublic(document, ref doc);
    Module1.ConvertCommandIdProxyToPublic(commandId, ref managedCommandId);
    managedDataIds = null;
    Module1.ConvertDataItemIdListToPublic(dataIds, ref managedDataIds, default(_api_publictype_tag_ilist));
    enabled = getManagedIExternalDataManagerServer().IsCommandEnabled(doc, managedCommandId, managedDataIds);
    GC.KeepAlive(this);
    return enabled;
  }

  /// <summary>
  /// Returns the handle the managed server gives unchanged; this wrapper neither creates nor frees
  /// the bitmap.
  /// </summary>
  public virtual IntPtr GetPreviewImage(
    Autodesk.Revit.Proxy.DB.DocumentProxy document,
    Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy dataId)
  {
    IntPtr bitmapHandle = new System.IntPtr();
    Autodesk.Revit.UI.ExternalDataManagerDataItemId managedDataId = null;
    Autodesk.Revit.DB.Document doc = null;
    Module1.ConvertDocumentProxyToPublic(document, ref doc);
    Module1.ConvertDataItemIdProxyToPublic(dataId, ref managedDataId);
    IntPtr _returnValue_1 = getManagedIExternalDataManagerServer().GetPreviewImage(doc, managedDataId);
    bitmapHandle = default(System.IntPtr);
    bitmapHandle = _returnValue_1;
    GC.KeepAlive(this);
    return bitmapHandle;
  }

  /// <summary>
  /// The server's file path string is returned as it is, without conversion.
  /// </summary>
  public virtual string GetPreviewImageFile(
    Autodesk.Revit.Proxy.DB.DocumentProxy document,
    Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy dataId)
  {
    Autodesk.Revit.UI.ExternalDataManagerDataItemId managedDataId = null;
    Autodesk.Revit.DB.Document doc = null;
    Module1.ConvertDocumentProxyToPublic(document, ref doc);
    managedDataId = null;
    Module1.ConvertDataItemIdProxyToPublic(dataId, ref managedDataId);
    string pngFile = getManagedIExternalDataManagerServer().GetPreviewImageFile(doc, managedDataId);
    GC.KeepAlive(this);
    return pngFile;
  }

  /// <summary>
  /// Converts the server's tools for the document into proxy tools.
  /// </summary>
  public virtual System.Collections.Generic.IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerToolProxy> GetContentTools(
    Autodesk.Revit.Proxy.DB.DocumentProxy document)
  {
    System.Collections.Generic.IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerToolProxy> tools = null;
    Autodesk.Revit.DB.Document doc = null;
    Module1.ConvertDocumentProxyToPublic(document, ref doc);
    System.Collections.Generic.IList<Autodesk.Revit.UI.ExternalDataManagerTool> managedTools = getManagedIExternalDataManagerServer().GetContentTools(doc);
    tools = null;
    Module1.ConvertToolListToProxy(managedTools, ref tools, default(_api_publictype_tag_ilist));
    GC.KeepAlive(this);
    return tools;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual bool IsEnabledInFamilyDocuments()
  {
    bool enabled = getManagedIExternalDataManagerServer().IsEnabledInFamilyDocuments();
    GC.KeepAlive(this);
    return enabled;
  }

  /// <summary>
  /// The as cast yields null if the stored instance does not implement the interface.
  /// </summary>
  internal Autodesk.Revit.UI.IExternalDataManagerServer getManagedIExternalDataManagerServer()
  {
    return m_managedInstance as Autodesk.Revit.UI.IExternalDataManagerServer;
  }
}

/// <summary>
/// Builds managed wrappers for IExternalDataManagerServer objects once it has been registered.
/// </summary>
internal class IExternalDataManagerServerInterfaceWrapperCreator : InterfaceManagedWrapperCreator
{
  private static IExternalDataManagerServerInterfaceWrapperCreator s_managedWrapperCreator = null;

  /// <summary>
  /// Each call builds a new creator, whose constructor registers it, and keeps it in
  /// s_managedWrapperCreator.
  /// </summary>
  public static void create()
  {
    s_managedWrapperCreator = new IExternalDataManagerServerInterfaceWrapperCreator();
  }

  /// <summary>
  /// Returns a wrapper only for objects that implement IExternalDataManagerServer; any other
  /// object, or null, gives null.
  /// </summary>
  public virtual ProxyInterfaceBase createManagedWrapper(
    object interfaceObject)
  {
    Autodesk.Revit.UI.IExternalDataManagerServer managedInstance = interfaceObject as Autodesk.Revit.UI.IExternalDataManagerServer;
    if (managedInstance != null)
    {
      return new IExternalDataManagerServerManagedWrapper(managedInstance);
    }
    return null;
  }

  /// <summary>
  /// Private, so create() is the only way to make one; registration happens here and is keyed by
  /// the interface type.
  /// </summary>
  private IExternalDataManagerServerInterfaceWrapperCreator()
  {
    MapOfManagedWrapperCreators.add(typeof(Autodesk.Revit.UI.IExternalDataManagerServer), this);
  }

  static
  IExternalDataManagerServerInterfaceWrapperCreator()
  {
  }
}

/// <summary>
/// Native-backed link server, layered on the data-manager proxy.
/// </summary>
internal class IManageLinkServerBaseProxy : Autodesk.Revit.UI.IExternalDataManagerServerProxy, Autodesk.Revit.UI.IManageLinkServerBase
{
  internal IManageLinkServerBaseProxy(
    object pNativeWrapper)
    : base(pNativeWrapper as Autodesk.Revit.Proxy.UI.IManageLinkServerBaseNativeWrapper)
  {
  }

  /// <summary>
  /// Returns the base's proxy typed as the link-server native wrapper, or null when it is of
  /// another type.
  /// </summary>
  internal Autodesk.Revit.Proxy.UI.IManageLinkServerBaseNativeWrapper getProxyAsIManageLinkServerBaseBase()
  {
    return base.getProxy() as Autodesk.Revit.Proxy.UI.IManageLinkServerBaseNativeWrapper;
  }
}

/// <summary>
/// Adds the two path-type callbacks to the data-manager callbacks it inherits.
/// </summary>
internal class IManageLinkServerBaseManagedWrapper : Autodesk.Revit.UI.IExternalDataManagerServerManagedWrapper, Autodesk.Revit.Proxy.UI.IManageLinkServerBaseBase
{
  internal IManageLinkServerBaseManagedWrapper(
    Autodesk.Revit.UI.IManageLinkServerBase managedInstance)
    : base(managedInstance)
  {
  }

  /// <summary>
  /// Converts the document and a single item id; newPathType is passed through as a plain string.
  /// </summary>
  public virtual void OnPathTypeChanged(
    Autodesk.Revit.Proxy.DB.DocumentProxy pDocument,
    Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy dataId,
    System.String newPathType)
  {
    Autodesk.Revit.UI.ExternalDataManagerDataItemId managedDataId = null;
    Autodesk.Revit.DB.Document doc = null;
    Module1.ConvertDocumentProxyToPublic(pDocument, ref doc);
    managedDataId = null;
    Module1.ConvertDataItemIdProxyToPublic(dataId, ref managedDataId);
    getManagedIManageLinkServerBase().OnPathTypeChanged(doc, managedDataId, newPathType);
    GC.KeepAlive(this);
  }

  /// <summary>
  /// Batch form of OnPathTypeChanged: the id list is converted as a whole and handed over in one
  /// call.
  /// </summary>
  public virtual void OnPathTypesChanged(
    Autodesk.Revit.Proxy.DB.DocumentProxy pDocument,
    System.Collections.Generic.IList<Autodesk.Revit.Proxy.UI.ExternalDataManagerDataItemIdProxy> dataIds,
    System.String newPathType)
  {
    System.Collections.Generic.IList<Autodesk.Revit.UI.ExternalDataManagerDataItemId> managedDataIds = null;
    Autodesk.Revit.DB.Document doc = null;
    Module1.ConvertDocumentProxyToPublic(pDocument, ref doc);
    managedDataIds = null;
    Module1.ConvertDataItemIdListToPublic(dataIds, ref managedDataIds, default(_api_publictype_tag_ilist));
    getManagedIManageLinkServerBase().OnPathTypesChanged(doc, managedDataIds, newPathType);
    GC.KeepAlive(this);
  }

  /// <summary>
  /// Views the same stored instance as IManageLinkServerBase; null if it is not one.
  /// </summary>
  internal Autodesk.Revit.UI.IManageLinkServerBase getManagedIManageLinkServerBase()
  {
    return m_managedInstance as Autodesk.Revit.UI.IManageLinkServerBase;
  }
}
}
