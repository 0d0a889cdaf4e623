using System;
using System.Runtime.InteropServices; 
using Autodesk.Revit;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.Proxy.C4R;

namespace Autodesk.Revit.C4R
{
  /// <summary>
  /// Base wrapper for service replies carrying a BimResponseCode; derived replies share this proxy
  /// field.
  /// </summary>
  public class BimResponse : System.IDisposable
  {
    internal BimResponseProxy m_proxy;

    internal BimResponse(object proxy)
    {
      // The "as" cast leaves the proxy null for an object of any other type, which is how a
      // subclass's proxy can be stored here as well.
      this.m_proxy = proxy as BimResponseProxy;
    }

    /// <param name="responseCode"> The Http Response code that will be returned by the service.  For details
    /// see  <https://www.restapitutorial.com/httpstatuscodes.html/>  </param>
    public BimResponse(BimResponseCode responseCode)
    {
      // Keeps this instance reachable until the native proxy has been created and assigned.
      this.m_proxy = AsyncMethodAgent.C4R_BimResponse_ctor1(responseCode);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Internal - finalizes this object
    /// when it has no more references to it.
    /// Finalize is expensive operation and causes performance hits. Use Dispose method to clean the associated resources
    /// </summary>
    /// <seealso cref= IDisposable#Dispose()</seealso>
    ~BimResponse()
    {
      ReleaseUnmanagedResources(false);
    }
    /// <summary>
    /// <para>Releases the unmanaged resources used by an instance of the BimResponse class and optionally releases the managed resources.</para>
    /// </summary>
    protected virtual void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Only an explicit Dispose releases the proxy; the finalizer path skips it because it must
      // not touch another finalizable object.
      if (disposing)
      {
        if (m_proxy != null)
        {
          ((IDisposable)m_proxy).Dispose();
          
        }
      }
      GC.KeepAlive(this);
    }
    /// <summary>
    /// Checks to see if a instance actually hold a core Revit object or if it has been deleted
    /// </summary>
    public bool IsValidObject {

      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // Throws if the proxy is null.
        var result = m_proxy.IsValidObject;
        GC.KeepAlive(this);
        return result;
      }

    }

    /// <summary>
    /// <para>Internal only.</para>
    /// </summary>
    internal BimResponseProxy getProxy()
    {
      return this.m_proxy;
    }
    internal BimResponseProxy getProxyAsBimResponseProxy()
    {
      return this.m_proxy;
    }

#region IDisposable Implementation
    /// <summary>
    /// <para>Releases the unmanaged resources used and optionally releases the managed resources.</para>
    /// </summary>
    /// <param name="disposing">Whether it is called from Dispose() method or not.</param>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing) {
        ReleaseUnmanagedResources(true);
      }
      else {
        ReleaseUnmanagedResources(false);
      }
    }

    /// <summary>
    /// <para>Releases all resources used by this object.</para>
    /// </summary>
    public void Dispose() 
    {
      Dispose(true);
      // The finalizer is suppressed once the proxy has been released explicitly.
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
#endregion
  } // end of class BimResponse . END OF THE API OBJECT MODEL
} // end of Revit namespace 
