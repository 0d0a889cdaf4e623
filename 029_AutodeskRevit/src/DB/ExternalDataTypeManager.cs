using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.Attributes;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
  public class ExternalDataTypeManager : IDisposable
  {
    internal Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy m_proxy;
    /// <summary>
    /// The "as" cast leaves m_proxy null for a wrong proxy type instead of throwing.
    /// </summary>
    internal ExternalDataTypeManager(object proxy)
    {
      m_proxy = proxy as Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy;
    }
    ~ExternalDataTypeManager()
    {
      Dispose(false);
    }
    /// <summary>
    /// Disposing releases the proxy; the finalizer path skips it, because managed objects may
    /// already be finalized.
    /// </summary>
    protected virtual void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        if (m_proxy != null)
        {
          m_proxy.Dispose();
        }
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// Throws NullReferenceException when m_proxy is null.
    /// </summary>
    public bool IsValidObject
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        bool result = m_proxy.IsValidObject;
        GC.KeepAlive(this);
        return result;
      }
    }
    /// <summary>
    /// The link types of the document whose data the given server handles, by element id.
    /// </summary>
    public static IDictionary<ElementId, ExternalDataType> GetExternalDataTypes(Document document, Guid serverId)
    {
      return ToPublic(Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy.GetExternalDataTypes(document, serverId));
    }
    /// <summary>
    /// The placed instances of those link types, each with the data of its link type.
    /// </summary>
    public static IDictionary<ElementId, ExternalDataType> GetExternalDataTypeInstances(Document document, Guid serverId)
    {
      return ToPublic(Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy.GetExternalDataTypeInstances(document, serverId));
    }
    public static ISet<ElementId> GetInstancesOfExternalDataType(Document document, ExternalDataType data)
    {
      return Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy.GetInstancesOfExternalDataType(document, data.getProxy());
    }
    /// <summary>
    /// Null when the element is neither a link type nor an instance of one.
    /// </summary>
    public static ExternalDataType GetExternalDataType(Document document, ElementId id)
    {
      Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy proxy = Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy.GetExternalDataType(document, id);
      return proxy == null ? null : new ExternalDataType(proxy);
    }
    public static ElementId AddLink(Document document, ExternalDataType data)
    {
      return Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy.AddLink(document, data.getProxy());
    }
    /// <summary>
    /// The link type takes the new data and is reloaded with it; the data's server is told (the data before and after).
    /// </summary>
    public static void UpdateExternalDataTypeForLink(Document document, ElementId linkTypeId, ExternalDataType data)
    {
      ExternalDataType current = GetExternalDataType(document, linkTypeId);
      Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy.UpdateExternalDataTypeForLink(document, linkTypeId, data.getProxy());
      GetExternalDataTypeServer(data.ServerId)?.DataReloaded(document, linkTypeId, current, data);
    }
    public static void ReloadLink(Document document, ElementId linkTypeId, [MarshalAs(UnmanagedType.U1)] bool reloadFrom)
    {
      Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy.ReloadLink(document, linkTypeId);
    }
    public static void UnloadLink(Document document, ElementId linkTypeId)
    {
      Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy.UnloadLink(document, linkTypeId);
    }
    public static bool IsLinkLoaded(Document document, ElementId linkTypeId)
    {
      return Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy.IsLoaded(document, linkTypeId);
    }
    /// <summary>
    /// Deletes the link type together with every instance of it.
    /// </summary>
    public static void RemoveLinkType(Document document, ElementId linkTypeId)
    {
      Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy.RemoveLinkType(document, linkTypeId);
    }
    /// <summary>
    /// The server of outside data of this id, as registered with the host's external data type service; null when none is.
    /// </summary>
    public static IExternalDataTypeServer GetExternalDataTypeServer(Guid serverId)
    {
      var service = Autodesk.Revit.DB.ExternalService.ExternalServiceRegistry.GetService(Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.ExternalDataTypeService);
      return service?.GetServer(serverId) as IExternalDataTypeServer;
    }
    /// <summary>
    /// The host's add-link button: the server makes the new data from the model the user picks (a local file, or a cloud
    /// model), and the host links it and places one instance; the instance's id, or the invalid id when nothing was picked.
    /// </summary>
    public static ElementId OnAddLink_Click(Document document, Guid serverId, [MarshalAs(UnmanagedType.U1)] bool local)
    {
      IExternalDataTypeServer server = GetExternalDataTypeServer(serverId);
      ExternalDataType data = server?.GetNewExternalDataType(document, local, null);
      if (data == null)
      {
        return ElementId.InvalidElementId;
      }
      return Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy.PlaceInstance(document, AddLink(document, data));
    }
    /// <summary>
    /// Asks the server of the link type's data to update the link to its latest data; the server does the update.
    /// </summary>
    public static void BeginUpdateLinkToLatestExternalData(Document document, ElementId linkTypeId)
    {
      ExternalDataType data = linkTypeId == null ? null : GetExternalDataType(document, linkTypeId);
      if (data == null)
      {
        throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not a link type of outside data.");
      }
      GetExternalDataTypeServer(data.ServerId)?.RequestUpdateToLatestExternalData(document, linkTypeId, data);
    }
    /// <summary>
    /// The original id of the outside object a reference points at (an instance of outside data and the object's key in it);
    /// empty for a reference to anything else.
    /// </summary>
    public static string GetOriginalExternalId(Document document, Reference reference)
    {
      ExternalDataType data = reference == null ? null : GetExternalDataType(document, reference.ElementId);
      IExternalDataTypeServer server = data == null || reference.FaceIndex < 0 ? null : GetExternalDataTypeServer(data.ServerId);
      return server?.GetExternalObjectOriginalId(data, reference.FaceIndex) ?? string.Empty;
    }
    /// <summary>
    /// A reference to the outside object of this id in the first placed instance of the data whose properties name the lineage;
    /// null when no instance holds it.
    /// </summary>
    public static Reference GetReferenceOfExternalObject(Document document, string externalObjectId, string lineageId)
    {
      foreach (KeyValuePair<ElementId, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy> pair in Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy.GetAllInstances(document))
      {
        if (!pair.Value.Properties.Values.Contains(lineageId))
        {
          continue;
        }
        var data = new ExternalDataType(pair.Value);
        IExternalDataTypeServer server = GetExternalDataTypeServer(data.ServerId);
        int key = server == null ? -1 : server.GetObjectKey(data, externalObjectId);
        if (key > -1)
        {
          return new Reference(document.GetElement(pair.Key), key);
        }
      }
      return null;
    }
    private static IDictionary<ElementId, ExternalDataType> ToPublic(IDictionary<ElementId, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy> proxies)
    {
      var result = new Dictionary<ElementId, ExternalDataType>();
      foreach (KeyValuePair<ElementId, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy> pair in proxies)
      {
        result[pair.Key] = new ExternalDataType(pair.Value);
      }
      return result;
    }
    internal Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy getProxy()
    {
      return m_proxy;
    }
    internal Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy getProxyAsExternalDataTypeManagerProxy()
    {
      return m_proxy;
    }
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        this.ReleaseUnmanagedResources(true);
        return;
      }
      this.ReleaseUnmanagedResources(false);
    }
    public void Dispose()
    {
      this.Dispose(true);
      // SuppressFinalize follows the release, so the finalizer never runs Dispose(false)
      // afterwards.
      System.GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
  }
}
