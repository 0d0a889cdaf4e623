/*
 * Forwards undo and redo calls that arrive with a document proxy to a managed
 * IGenericRepoHelperServer. Each call converts the proxy to the public Document, passes the same
 * Guid to the server, and keeps the wrapper reachable until the server call returns.
 * IGenericRepoHelperServerInterfaceWrapperCreator builds these wrappers.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Autodesk.Revit.Utility;
using Autodesk.Revit.Proxy.DB.ExternalService;

namespace Autodesk.Revit.DB.ExternalService
{
internal class IGenericRepoHelperServerManagedWrapper: IExternalServerManagedWrapper, Autodesk.Revit.Proxy.DB.ExternalService.IGenericRepoHelperServerBase
{
internal IGenericRepoHelperServerManagedWrapper(Autodesk.Revit.DB.ExternalService.IGenericRepoHelperServer managedInstance)
: base(managedInstance)
{
}

public virtual void Undo(Autodesk.Revit.Proxy.DB.DocumentProxy doc, System.Guid id)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
getManagedIGenericRepoHelperServer().Undo(document, id);
System.GC.KeepAlive(this);
}

public virtual void Redo(Autodesk.Revit.Proxy.DB.DocumentProxy doc, System.Guid id)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
getManagedIGenericRepoHelperServer().Redo(document, id);
System.GC.KeepAlive(this);
}

internal Autodesk.Revit.DB.ExternalService.IGenericRepoHelperServer getManagedIGenericRepoHelperServer()
{
// The as cast yields null if the inherited m_managedInstance is not an IGenericRepoHelperServer,
// and Undo and Redo would then throw NullReferenceException at their server call.
return m_managedInstance as Autodesk.Revit.DB.ExternalService.IGenericRepoHelperServer;
}
}
}
