using System;
using Autodesk.Revit.Proxy.DB.ExternalService;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.ExternalService
{
/// <summary>
/// A single-server service that gives access to the undo/redo scheme for the generic repo.
/// </summary>
public class GenericRepoHelperService: ISingleServerService, System.IDisposable
{
internal Autodesk.Revit.Proxy.DB.ExternalService.GenericRepoHelperServiceProxy m_proxy = null;

/// <summary>
/// m_proxy is null if the object passed in is not a GenericRepoHelperServiceProxy. IsValidObject
/// would then throw.
/// </summary>
internal GenericRepoHelperService(System.Object proxy)
{
m_proxy = proxy as Autodesk.Revit.Proxy.DB.ExternalService.GenericRepoHelperServiceProxy;
}

/// <summary>
/// The finalizer passes false, so the proxy is never disposed from the finalizer thread.
/// </summary>
~GenericRepoHelperService()
{
ReleaseUnmanagedResources(false);
}

/// <summary>
/// Releases the unmanaged resource; the underlying proxy is disposed only when disposing explicitly.
/// </summary>
/// <param name="disposing">True if disposing explicitly, false for finalization.</param>
protected virtual void ReleaseUnmanagedResources(bool disposing)
{
if (disposing)
{
// Copied into a local so the null check and the Dispose call use the same reference.
Autodesk.Revit.Proxy.DB.ExternalService.GenericRepoHelperServiceProxy proxy = m_proxy;
if (proxy != null)
{
proxy.Dispose();
}
}
System.GC.KeepAlive(this);
}

/// <summary>
/// Returns true if underlying Revit object is valid, false otherwise.
/// </summary>
public bool IsValidObject
{
get
{
// Reads m_proxy without a null check, so a null proxy throws here.
System.Boolean ret = m_proxy.IsValidObject;
System.GC.KeepAlive(this);
return ret;
}
}

internal Autodesk.Revit.Proxy.DB.ExternalService.GenericRepoHelperServiceProxy getProxy()
{
return m_proxy;
}

internal Autodesk.Revit.Proxy.DB.ExternalService.GenericRepoHelperServiceProxy getProxyAsGenericRepoHelperServiceProxy()
{
return m_proxy;
}

/// <summary>
/// Both branches only forward the flag. Only true actually disposes the proxy.
/// </summary>
protected virtual void Dispose(bool disposeManagedResources)
{
if(disposeManagedResources)
{
ReleaseUnmanagedResources(true);
}
else
{
ReleaseUnmanagedResources(false);
}
}

// Implement IDisposable.
public void Dispose()
{
Dispose(true);
// The proxy has already been released, so finalization is suppressed to avoid running the cleanup
// path a second time.
System.GC.SuppressFinalize(this);
System.GC.KeepAlive(this);
}
}
}
