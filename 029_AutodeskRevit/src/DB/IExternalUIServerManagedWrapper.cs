/*
 * Forwards the proxy-side request to show the external data management window to a managed
 * IExternalUIServer. It converts the document proxy to the public Document and passes the server
 * Guid and the native window handle through unchanged. IExternalUIServerInterfaceWrapperCreator
 * builds these wrappers.
 */
using Autodesk.Revit.Proxy.DB;
using Autodesk.Revit.DB.ExternalService;
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.Utility;

namespace Autodesk.Revit.DB
{
internal class IExternalUIServerManagedWrapper: IExternalServerManagedWrapper, Autodesk.Revit.Proxy.DB.IExternalUIServerBase
{
internal IExternalUIServerManagedWrapper(Autodesk.Revit.DB.IExternalUIServer managedInstance)
: base(managedInstance)
{
}

public virtual void ShowExternalDataManagementWindow(Autodesk.Revit.Proxy.DB.DocumentProxy doc, System.Guid serverId, nint hWnd)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
getManagedIExternalUIServer().ShowExternalDataManagementWindow(document, serverId, hWnd);
System.GC.KeepAlive(this);
}

internal Autodesk.Revit.DB.IExternalUIServer getManagedIExternalUIServer()
{
return m_managedInstance as Autodesk.Revit.DB.IExternalUIServer;
}
}
}
