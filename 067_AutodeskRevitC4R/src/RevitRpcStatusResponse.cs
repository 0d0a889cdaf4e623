using System;
using System.Runtime.InteropServices; 
using Autodesk.Revit;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.Proxy.C4R;

namespace Autodesk.Revit.C4R
{
  /// <summary>
  /// Wraps a web status code, message and fault body from the permissions server; owns its proxy.
  /// </summary>
  public class RevitRpcStatusResponse : System.IDisposable
  {
    internal RevitRpcStatusResponseProxy m_proxy;

    internal RevitRpcStatusResponse(object proxy)
    {
      // The "as" cast leaves the proxy null for any other object type.
      this.m_proxy = proxy as RevitRpcStatusResponseProxy;
    }

    /// <param name="statusCode"> Http Response Status code. Please refer to this website for more information: <https://www.restapitutorial.com/httpstatuscodes.html/>
    /// </param>
    /// <param name="statusMessage"> Http Status Response Message.
    /// </param>
    /// <param name="wcfFault"> The Http message body - as per the WCF error standard.
    /// </param>
    public RevitRpcStatusResponse(int statusCode, string statusMessage, string wcfFault)
    {
      // statusCode is an int, not a BimResponseCode, so codes outside that enum's four values can
      // be passed.
      this.m_proxy = AsyncMethodAgent.C4R_RevitRpcStatusResponse_ctor3(statusCode, statusMessage, wcfFault);
      // Keeps this instance reachable until the native proxy has been assigned.
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Internal - finalizes this object
    /// when it has no more references to it.
    /// Finalize is expensive operation and causes performance hits. Use Dispose method to clean the associated resources
    /// </summary>
    /// <seealso cref= IDisposable#Dispose()</seealso>
    ~RevitRpcStatusResponse()
    {
      ReleaseUnmanagedResources(false);
    }
    /// <summary>
    /// <para>Releases the unmanaged resources used by an instance of the RevitRpcStatusResponse class and optionally releases the managed resources.</para>
    /// </summary>
    protected virtual void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Managed proxy disposal happens only on the explicit Dispose path; the finalizer path skips
      // it.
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
    internal RevitRpcStatusResponseProxy getProxy()
    {
      return this.m_proxy;
    }
    internal RevitRpcStatusResponseProxy getProxyAsRevitRpcStatusResponseProxy()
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
      // Finalization is suppressed once the proxy has been released explicitly.
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
#endregion
  } // end of class RevitRpcStatusResponse . END OF THE API OBJECT MODEL
} // end of Revit namespace 
