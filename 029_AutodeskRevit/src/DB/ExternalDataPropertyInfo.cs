/*
 * Wraps one property description of outside data (a key name, a display name and a category)
 * around a proxy object, and every property accessor reads from or writes to that proxy. KeyName
 * and DisplayName can be set only through the two-string constructor, while CategoryName stays
 * writable. Dispose releases the proxy, and the finalizer leaves it alone.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.Attributes;

namespace Autodesk.Revit.DB
{
  public class ExternalDataPropertyInfo : IDisposable
  {
    internal Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy m_proxy;
    internal ExternalDataPropertyInfo(object proxy)
    {
      // An object of any other type leaves m_proxy null.
      m_proxy = proxy as Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy;
    }
    public ExternalDataPropertyInfo()
    {
      m_proxy = Module1.hk();
      // KeepAlive keeps this wrapper reachable until the proxy is stored, so its finalizer cannot
      // run mid-constructor.
      GC.KeepAlive(this);
    }
    /// <summary>
    /// A property by its name in the data, and the name shown for it.
    /// </summary>
    public ExternalDataPropertyInfo(string keyName, string displayName) : this()
    {
      // This runs after the parameterless constructor through this(), so m_proxy is already set
      // when the names are written.
      m_proxy.KeyName = keyName;
      m_proxy.DisplayName = displayName;
    }
    public string KeyName
    {
      get { return m_proxy.KeyName; }
    }
    public string DisplayName
    {
      get { return m_proxy.DisplayName; }
    }
    public string CategoryName
    {
      get { return m_proxy.CategoryName; }
      set { m_proxy.CategoryName = value; }
    }
    ~ExternalDataPropertyInfo()
    {
      // The finalizer passes false, so the proxy is not disposed here.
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
    internal Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy getProxy()
    {
      return m_proxy;
    }
    internal Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy getProxyAsExternalDataPropertyInfoProxy()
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
