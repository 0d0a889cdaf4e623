/*
 * Describes one piece of outside data: an id, the id of the server that handles it, a set of named
 * string properties and an initial transform, all held in a proxy that the members read or write.
 * DataSource is one of those properties under the key "DataSource", so it also appears among the
 * copied properties. Transforms pass in and out as new Transform objects built from the given or
 * stored value. Dispose releases the proxy, and the finalizer does not.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.Attributes;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
  public class ExternalDataType : IDisposable
  {
    internal Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy m_proxy;
    internal ExternalDataType(object proxy)
    {
      m_proxy = proxy as Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy;
    }
    public ExternalDataType(System.Guid id,System.Guid serverId,global::System.Collections.Generic.IDictionary<System.String,System.String> propertiesInfo)
    {
      // The id, the server id and the property names with their values are all handed on in one
      // call, and every later member uses the proxy that comes back.
      m_proxy = Module1.gs(id,serverId,propertiesInfo);
      GC.KeepAlive(this);
    }
    ~ExternalDataType()
    {
      Dispose(false);
    }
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
    public System.Guid Id
    {
      get { return m_proxy.Id; }
    }
    public System.Guid ServerId
    {
      get { return m_proxy.ServerId; }
    }
    /// <summary>
    /// A missing property reads as an empty string.
    /// </summary>
    public string GetProperty(string name)
    {
      return m_proxy.GetProperty(name);
    }
    public void SetProperty(string name, string value)
    {
      // This uses the dictionary indexer, so an existing name is overwritten and a new one is
      // added.
      m_proxy.Properties[name] = value;
    }
    /// <summary>
    /// Where the data comes from (a file path or a cloud address), kept with its properties.
    /// </summary>
    public string DataSource
    {
      get { return GetProperty("DataSource"); }
      set { SetProperty("DataSource", value); }
    }
    /// <summary>
    /// A copy of every property, by name; changing it leaves this data as it was.
    /// </summary>
    public IDictionary<string, string> GetPropertiesInformation()
    {
      return new Dictionary<string, string>(m_proxy.Properties);
    }
    public Autodesk.Revit.DB.Transform GetInitialTransform()
    {
      // Each call builds a new Transform from the stored value.
      return new Autodesk.Revit.DB.Transform(m_proxy.InitialTransform);
    }
    public void SetInitialTransform(Autodesk.Revit.DB.Transform transform)
    {
      // The argument itself is not kept; a new Transform built from it is stored.
      m_proxy.InitialTransform = new Autodesk.Revit.DB.Transform(transform);
    }
    internal Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy getProxy()
    {
      return m_proxy;
    }
    internal Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy getProxyAsExternalDataTypeProxy()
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
      System.GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
  }
}
