using System;
using System.Runtime.InteropServices; 
using Autodesk.Revit;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.Proxy.C4R;

namespace Autodesk.Revit.C4R
{
  /// <summary>
  /// Wraps a permissions update package with its identity Guid, transaction Id and server status;
  /// owns its proxy and must be disposed.
  /// </summary>
  public class RevitRpcReadAllPermissionsUpdatesResponse : System.IDisposable
  {
    internal RevitRpcReadAllPermissionsUpdatesResponseProxy m_proxy;

    internal RevitRpcReadAllPermissionsUpdatesResponse(object proxy)
    {
      // The "as" cast yields null for any other object type, leaving a wrapper whose IsValidObject
      // will throw.
      this.m_proxy = proxy as RevitRpcReadAllPermissionsUpdatesResponseProxy;
    }

    /// <param name="permisionsIdentityGuid"> The Guid of the ReadAllUpdates response.
    /// </param>
    /// <param name="transactionId"> The transaction Id of the returned response. All uploads in a package will be registered under the same transaction.
    /// </param>
    /// <param name="updates"> A permissions update package formatted as [ACTION]: permissionsString# - [ACTION]: permissionsString#...
    /// <para>- See ModifyAccountPermissionGroup  </para>
    /// </param>
    /// <param name="statusResponse"> The Revit Online Account Permissions Server Status response. 0 - Server Successfully Processed your Request.
    /// </param>
    public RevitRpcReadAllPermissionsUpdatesResponse(System.Guid permisionsIdentityGuid, int transactionId, string updates, RevitRpcStatusResponse statusResponse)
    {
      // All four values go to the native side in one call; the status response is passed as it
      // stands and is not disposed here.
      this.m_proxy = AsyncMethodAgent.C4R_RevitRpcReadAllPermissionsUpdatesResponse_ctor4(permisionsIdentityGuid, transactionId, updates, statusResponse);
      // Keeps this instance reachable until the native proxy has been assigned.
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Internal - finalizes this object
    /// when it has no more references to it.
    /// Finalize is expensive operation and causes performance hits. Use Dispose method to clean the associated resources
    /// </summary>
    /// <seealso cref= IDisposable#Dispose()</seealso>
    ~RevitRpcReadAllPermissionsUpdatesResponse()
    {
      ReleaseUnmanagedResources(false);
    }
    /// <summary>
    /// <para>Releases the unmanaged resources used by an instance of the RevitRpcReadAllPermissionsUpdatesResponse class and optionally releases the managed resources.</para>
    /// </summary>
    protected virtual void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // The proxy is disposed only on an explicit Dispose, never from the finalizer, because by
      // then it may already be gone.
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
    internal RevitRpcReadAllPermissionsUpdatesResponseProxy getProxy()
    {
      return this.m_proxy;
    }
    internal RevitRpcReadAllPermissionsUpdatesResponseProxy getProxyAsRevitRpcReadAllPermissionsUpdatesResponseProxy()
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
      // Suppressing finalization after an explicit release avoids a second, costly pass.
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
#endregion
  } // end of class RevitRpcReadAllPermissionsUpdatesResponse . END OF THE API OBJECT MODEL
} // end of Revit namespace 
