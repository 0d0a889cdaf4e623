using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.Attributes;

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
    internal Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy getProxy()
    {
      return m_proxy;
    }
    internal Autodesk.Revit.Proxy.DB.ExternalDataTypeManagerProxy getProxyAsExternalDataTypeManagerProxy()
    {
      return m_proxy;
    }
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
    {
      if (A_0)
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
