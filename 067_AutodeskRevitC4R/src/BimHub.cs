using System;
using System.Runtime.InteropServices; 
using Autodesk.Revit;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.Proxy.C4R;

namespace Autodesk.Revit.C4R
{
  /// <summary>
  /// Public wrapper over a native BIM Hub proxy; owns the proxy and must be disposed to release it.
  /// </summary>
  public class BimHub : System.IDisposable
  {
    internal BimHubProxy m_proxy;

    internal BimHub(object proxy)
    {
      // The "as" cast yields null for any object that is not a BimHubProxy, so a wrong argument
      // gives a wrapper with no proxy rather than an exception.
      this.m_proxy = proxy as BimHubProxy;
    }

    /// <param name="jsonApiData"> A JSON string with the BIM Hub definition that contains the file list. </param>
    /// <param name="name"> The BIM Hub name. A default name will be set when value is set to an empty string. </param>
    /// <param name="id"> The BIM Hub Id. An Id will be created when passing an empty string. </param>
    public BimHub(string jsonApiData, string name, string id)
    {
      this.m_proxy = AsyncMethodAgent.C4R_BimHub_ctor4(jsonApiData, name, id);
      // Keeps this instance reachable until the native proxy has been created and assigned, so the
      // collector cannot finalize it while the constructor call is still running.
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Internal - finalizes this object
    /// when it has no more references to it.
    /// Finalize is expensive operation and causes performance hits. Use Dispose method to clean the associated resources
    /// </summary>
    /// <seealso cref= IDisposable#Dispose()</seealso>
    ~BimHub()
    {
      ReleaseUnmanagedResources(false);
    }
    /// <summary>
    /// <para>Releases the unmanaged resources used by an instance of the BimHub class and optionally releases the managed resources.</para>
    /// </summary>
    protected virtual void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // The proxy is released only on an explicit Dispose; from the finalizer it is left alone
      // because it may already have been finalized itself.
      if (disposing)
      {
        if (m_proxy != null)
        {
          ((IDisposable)m_proxy).Dispose();
          
        }
      }
      // Keeps this instance alive until the release above has completed.
      GC.KeepAlive(this);
    }
    /// <summary>
    /// Checks to see if a instance actually hold a core Revit object or if it has been deleted
    /// </summary>
    public bool IsValidObject {

      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // Throws if the proxy is null, either from a failed "as" cast or from a null native
        // result.
        var result = m_proxy.IsValidObject;
        GC.KeepAlive(this);
        return result;
      }

    }

    /// <summary>
    /// <para>Internal only.</para>
    /// </summary>
    internal BimHubProxy getProxy()
    {
      return this.m_proxy;
    }
    internal BimHubProxy getProxyAsBimHubProxy()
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
      // After an explicit Dispose the finalizer has nothing left to do, so it is suppressed to
      // avoid its cost.
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
#endregion
  } // end of class BimHub . END OF THE API OBJECT MODEL
} // end of Revit namespace 
