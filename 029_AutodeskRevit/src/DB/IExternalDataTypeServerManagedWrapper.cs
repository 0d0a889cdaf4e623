/*
 * Adapts a managed IExternalDataTypeServer implementation to the proxy-side
 * IExternalDataTypeServerBase interface so that proxy callers can drive it. Every method follows
 * the same path. Each proxy argument is turned into its public counterpart by a Module1 converter
 * that fills a local by ref, and then the managed server is fetched through
 * getManagedIExternalDataTypeServer and called. Its result is mapped back to a proxy type before
 * returning: object results map null to null and otherwise return the proxy the public object
 * already holds, lists go through Module1 list converters, and booleans, strings and integers pass
 * through unchanged. The class keeps no state beyond the managed instance reached through the base
 * class, and every method ends with GC.KeepAlive(this) after the managed call.
 */
using Autodesk.Revit.Proxy.DB;
using Autodesk.Revit.DB.ExternalService;
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.Utility;

namespace Autodesk.Revit.DB
{
/// <summary>
/// Implements the proxy server interface by forwarding each call to a managed server;
/// m_managedInstance is not declared here and comes from the IExternalServerManagedWrapper base, so
/// this class adds no fields of its own.
/// </summary>
internal class IExternalDataTypeServerManagedWrapper: IExternalServerManagedWrapper, Autodesk.Revit.Proxy.DB.IExternalDataTypeServerBase
{
/// <summary>
/// The server is passed straight to the base constructor with no other setup, so every later call
/// depends on that one instance.
/// </summary>
internal IExternalDataTypeServerManagedWrapper(Autodesk.Revit.DB.IExternalDataTypeServer managedInstance)
: base(managedInstance)
{
}

/// <summary>
/// Returns the type's property names as proxy infos: the managed list is fetched first and then
/// converted by ConvertPropertyInfoListToProxy, which fills ret through its ref parameter.
/// </summary>
public virtual System.Collections.Generic.IList<Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy> GetTypePropertiesNames()
{
System.Collections.Generic.IList<Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy> ret = null;
System.Collections.Generic.IList<Autodesk.Revit.DB.ExternalDataPropertyInfo> propertyInfos = getManagedIExternalDataTypeServer().GetTypePropertiesNames();
ret = null;
// ret is set to null right before the converter runs, so the ref output always starts from null
// whatever came earlier.
global::Module1.ConvertPropertyInfoListToProxy(propertyInfos, ref ret, default(global::_api_publictype_tag_ilist));
// Calling GC.KeepAlive(this) after the managed call keeps this wrapper reachable until the call
// has returned, so the garbage collector cannot reclaim it, or run any finalizer, while the server
// is still working; moving it above the call would drop that guarantee.
System.GC.KeepAlive(this);
return ret;
}

/// <summary>
/// Creates a data type from a file path: the document, link options and transform are converted in
/// turn, the path string passes through unchanged, and the public result is mapped back to its
/// proxy.
/// </summary>
public virtual Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy GetNewExternalDataType(Autodesk.Revit.Proxy.DB.DocumentProxy doc, System.String filePath, Autodesk.Revit.Proxy.DB.ExternalData.CoordinationModelLinkOptionsProxy linkOptions, Autodesk.Revit.Proxy.DB.TransformProxy initialTrf)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.ExternalData.CoordinationModelLinkOptions options = null;
global::Module1.ConvertLinkOptionsProxyToPublic(linkOptions, ref options);
Autodesk.Revit.DB.Transform transform = null;
global::Module1.ConvertTransformProxyToPublic(initialTrf, ref transform);
Autodesk.Revit.DB.ExternalDataType retVal = getManagedIExternalDataTypeServer().GetNewExternalDataType(document, filePath, options, transform);
Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy ret = null;
// A null result stays null; otherwise the proxy already stored in the public object's m_proxy
// field is returned, and no new proxy is built.
ret = retVal == null ? null : retVal.m_proxy;
System.GC.KeepAlive(this);
return ret;
}

/// <summary>
/// This overload is keyed by account, project, file and view strings, which pass through as they
/// are; the conversions and the return mapping match the file-path overload.
/// </summary>
public virtual Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy GetNewExternalDataType(Autodesk.Revit.Proxy.DB.DocumentProxy doc, System.String accountId, System.String projectId, System.String fileId, System.String viewName, Autodesk.Revit.Proxy.DB.ExternalData.CoordinationModelLinkOptionsProxy linkOptions, Autodesk.Revit.Proxy.DB.TransformProxy initialTrf, out System.String exceptionMessage)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.ExternalData.CoordinationModelLinkOptions options = null;
global::Module1.ConvertLinkOptionsProxyToPublic(linkOptions, ref options);
Autodesk.Revit.DB.Transform transform = null;
global::Module1.ConvertTransformProxyToPublic(initialTrf, ref transform);
// exceptionMessage is handed straight to the managed call as its out argument, so the caller
// receives exactly the message the server assigns; if the call throws, the out value is never
// observed.
Autodesk.Revit.DB.ExternalDataType retVal = getManagedIExternalDataTypeServer().GetNewExternalDataType(document, accountId, projectId, fileId, viewName, options, transform, out exceptionMessage);
Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy ret = null;
ret = retVal == null ? null : retVal.m_proxy;
System.GC.KeepAlive(this);
return ret;
}

/// <summary>
/// This overload derives a new data type from current data; MarshalAs(UnmanagedType.U1) makes
/// isLocal cross the interop boundary as a one-byte value.
/// </summary>
public virtual Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy GetNewExternalDataType(Autodesk.Revit.Proxy.DB.DocumentProxy doc, [MarshalAs(UnmanagedType.U1)]System.Boolean isLocal, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy curData)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.ExternalDataType currentData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(curData, ref currentData);
Autodesk.Revit.DB.ExternalDataType retVal = getManagedIExternalDataTypeServer().GetNewExternalDataType(document, isLocal, currentData);
Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy ret = null;
ret = retVal == null ? null : retVal.m_proxy;
System.GC.KeepAlive(this);
return ret;
}

/// <summary>
/// Notifies the server that data was removed from the document; nothing is returned, so the call's
/// only effects are those inside the server.
/// </summary>
public virtual void DataRemoved(Autodesk.Revit.Proxy.DB.DocumentProxy doc, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
getManagedIExternalDataTypeServer().DataRemoved(document, externalData);
System.GC.KeepAlive(this);
}

/// <summary>
/// Forwards a draw request: the document, view, data and instance id are converted, but
/// displayStyle is passed on as the proxy value it arrived as.
/// </summary>
public virtual void Draw(Autodesk.Revit.Proxy.DB.DocumentProxy doc, Autodesk.Revit.Proxy.DB.ViewProxy view, Autodesk.Revit.Proxy.DB.DisplayStyleProxy displayStyle, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data, Autodesk.Revit.Proxy.DB.ElementIdProxy handleInstanceId)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.View publicView = null;
global::Module1.ConvertViewProxyToPublic(view, ref publicView);
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
Autodesk.Revit.DB.ElementId instanceId = null;
global::Module1.ConvertElementIdProxyToPublic(handleInstanceId, ref instanceId);
getManagedIExternalDataTypeServer().Draw(document, publicView, displayStyle, externalData, instanceId);
System.GC.KeepAlive(this);
}

/// <summary>
/// Fetches the outline of the data in a view; unlike the data-type methods, the Outline result is
/// mapped back with getProxy() rather than the m_proxy field, and null still maps to null.
/// </summary>
public virtual Autodesk.Revit.Proxy.DB.OutlineProxy GetOutline(Autodesk.Revit.Proxy.DB.DocumentProxy doc, Autodesk.Revit.Proxy.DB.ViewProxy view, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.View publicView = null;
global::Module1.ConvertViewProxyToPublic(view, ref publicView);
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
Autodesk.Revit.DB.Outline retVal = getManagedIExternalDataTypeServer().GetOutline(document, publicView, externalData);
Autodesk.Revit.Proxy.DB.OutlineProxy ret = null;
ret = retVal == null ? null : retVal.getProxy();
System.GC.KeepAlive(this);
return ret;
}

/// <summary>
/// Reports the status of data for a type id; the status is an enum value rather than an object, so
/// no null mapping is needed.
/// </summary>
public virtual Autodesk.Revit.Proxy.DB.ExternalDataTypeStatusProxy GetStatus(Autodesk.Revit.Proxy.DB.DocumentProxy doc, Autodesk.Revit.Proxy.DB.ElementIdProxy handleTypeId, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.ElementId typeId = null;
global::Module1.ConvertElementIdProxyToPublic(handleTypeId, ref typeId);
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
// Because the value is cast rather than looked up, the public and proxy status enums must share
// numeric values member for member; a member added on only one side would cross as an unnamed
// number.
Autodesk.Revit.DB.ExternalDataTypeStatus retVal = getManagedIExternalDataTypeServer().GetStatus(document, typeId, externalData);
System.GC.KeepAlive(this);
// The status value is cast directly to the proxy status type.
return (Autodesk.Revit.Proxy.DB.ExternalDataTypeStatusProxy)retVal;
}

/// <summary>
/// Asks the server for the latest data of a type; this call takes no document, so only the type id
/// and the data are converted.
/// </summary>
public virtual Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy GetLatestExternalData(Autodesk.Revit.Proxy.DB.ElementIdProxy handleTypeId, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data)
{
Autodesk.Revit.DB.ElementId typeId = null;
global::Module1.ConvertElementIdProxyToPublic(handleTypeId, ref typeId);
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
Autodesk.Revit.DB.ExternalDataType retVal = getManagedIExternalDataTypeServer().GetLatestExternalData(typeId, externalData);
Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy ret = null;
ret = retVal == null ? null : retVal.m_proxy;
System.GC.KeepAlive(this);
return ret;
}

/// <summary>
/// Passes an update request on to the server with no result; UpdateToLatestExternalData below takes
/// the same three arguments but reports success as a boolean instead.
/// </summary>
public virtual void RequestUpdateToLatestExternalData(Autodesk.Revit.Proxy.DB.DocumentProxy doc, Autodesk.Revit.Proxy.DB.ElementIdProxy handleTypeId, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.ElementId typeId = null;
global::Module1.ConvertElementIdProxyToPublic(handleTypeId, ref typeId);
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
getManagedIExternalDataTypeServer().RequestUpdateToLatestExternalData(document, typeId, externalData);
System.GC.KeepAlive(this);
}

/// <summary>
/// Performs the update itself and returns the server's boolean unchanged; the argument conversions
/// are identical to those in RequestUpdateToLatestExternalData.
/// </summary>
public virtual System.Boolean UpdateToLatestExternalData(Autodesk.Revit.Proxy.DB.DocumentProxy doc, Autodesk.Revit.Proxy.DB.ElementIdProxy handleTypeId, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.ElementId typeId = null;
global::Module1.ConvertElementIdProxyToPublic(handleTypeId, ref typeId);
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
System.Boolean retVal = getManagedIExternalDataTypeServer().UpdateToLatestExternalData(document, typeId, externalData);
System.GC.KeepAlive(this);
return retVal;
}

/// <summary>
/// Unload notification; like DataRemoved it returns nothing, but it also carries the type id.
/// </summary>
public virtual void DataUnloaded(Autodesk.Revit.Proxy.DB.DocumentProxy doc, Autodesk.Revit.Proxy.DB.ElementIdProxy handleTypeId, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.ElementId typeId = null;
global::Module1.ConvertElementIdProxyToPublic(handleTypeId, ref typeId);
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
getManagedIExternalDataTypeServer().DataUnloaded(document, typeId, externalData);
System.GC.KeepAlive(this);
}

/// <summary>
/// Reload notification that carries both the current and the reloaded data; the two proxies are
/// converted separately and passed in the order current, then reloaded, matching the server's
/// parameter order.
/// </summary>
public virtual void DataReloaded(Autodesk.Revit.Proxy.DB.DocumentProxy doc, Autodesk.Revit.Proxy.DB.ElementIdProxy handleTypeId, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy curData, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy newData)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.ElementId typeId = null;
global::Module1.ConvertElementIdProxyToPublic(handleTypeId, ref typeId);
Autodesk.Revit.DB.ExternalDataType currentData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(curData, ref currentData);
Autodesk.Revit.DB.ExternalDataType reloadedData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(newData, ref reloadedData);
getManagedIExternalDataTypeServer().DataReloaded(document, typeId, currentData, reloadedData);
System.GC.KeepAlive(this);
}

/// <summary>
/// Hit-tests a screen point: the integer coordinates and pickEps pass through unchanged, and the
/// server's list of integer object ids is converted into the proxy list ret by CopyIntListToProxy.
/// </summary>
public virtual System.Collections.Generic.IList<System.Int32> PickPoint(Autodesk.Revit.Proxy.DB.DocumentProxy doc, Autodesk.Revit.Proxy.DB.ViewProxy view, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data, Autodesk.Revit.Proxy.DB.ElementIdProxy handleInstanceId, System.Int32 xCoord, System.Int32 yCoord, System.Double pickEps)
{
System.Collections.Generic.IList<System.Int32> ret = null;
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.View publicView = null;
global::Module1.ConvertViewProxyToPublic(view, ref publicView);
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
Autodesk.Revit.DB.ElementId instanceId = null;
global::Module1.ConvertElementIdProxyToPublic(handleInstanceId, ref instanceId);
System.Collections.Generic.IList<System.Int32> objectIds = getManagedIExternalDataTypeServer().PickPoint(document, publicView, externalData, instanceId, xCoord, yCoord, pickEps);
ret = null;
global::Module1.CopyIntListToProxy(objectIds, ref ret, default(global::_api_publictype_tag_ilist));
System.GC.KeepAlive(this);
return ret;
}

/// <summary>
/// Box version of PickPoint: the four integer bounds are passed in the order xMin, yMin, xMax,
/// yMax, and the id list comes back the same way as in PickPoint.
/// </summary>
public virtual System.Collections.Generic.IList<System.Int32> PickBox(Autodesk.Revit.Proxy.DB.DocumentProxy doc, Autodesk.Revit.Proxy.DB.ViewProxy view, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data, Autodesk.Revit.Proxy.DB.ElementIdProxy handleInstanceId, System.Int32 xCoordMin, System.Int32 yCoordMin, System.Int32 xCoordMax, System.Int32 yCoordMax)
{
System.Collections.Generic.IList<System.Int32> ret = null;
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.View publicView = null;
global::Module1.ConvertViewProxyToPublic(view, ref publicView);
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
Autodesk.Revit.DB.ElementId instanceId = null;
global::Module1.ConvertElementIdProxyToPublic(handleInstanceId, ref instanceId);
System.Collections.Generic.IList<System.Int32> objectIds = getManagedIExternalDataTypeServer().PickBox(document, publicView, externalData, instanceId, xCoordMin, yCoordMin, xCoordMax, yCoordMax);
ret = null;
global::Module1.CopyIntListToProxy(objectIds, ref ret, default(global::_api_publictype_tag_ilist));
System.GC.KeepAlive(this);
return ret;
}

/// <summary>
/// The list direction here is the reverse of the pick methods: before the call, the incoming proxy
/// id list is converted to a public list with CopyIntListToPublic and the color is converted
/// alongside it, and the server's boolean is returned as is.
/// </summary>
public virtual System.Boolean OverrideGraphicsColor(Autodesk.Revit.Proxy.DB.DocumentProxy doc, Autodesk.Revit.Proxy.DB.ViewProxy view, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data, Autodesk.Revit.Proxy.DB.ElementIdProxy handleInstanceId, System.Collections.Generic.IList<System.Int32> objectIds, Autodesk.Revit.Proxy.DB.ColorProxy color)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.View publicView = null;
global::Module1.ConvertViewProxyToPublic(view, ref publicView);
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
Autodesk.Revit.DB.ElementId instanceId = null;
global::Module1.ConvertElementIdProxyToPublic(handleInstanceId, ref instanceId);
System.Collections.Generic.IList<System.Int32> reObjectIds = null;
global::Module1.CopyIntListToPublic(objectIds, ref reObjectIds, default(global::_api_publictype_tag_ilist));
Autodesk.Revit.DB.Color publicColor = null;
global::Module1.ConvertColorProxyToPublic(color, ref publicColor);
System.Boolean retVal = getManagedIExternalDataTypeServer().OverrideGraphicsColor(document, publicView, externalData, instanceId, reObjectIds, publicColor);
System.GC.KeepAlive(this);
return retVal;
}

/// <summary>
/// Returns all parameters of the data as proxy infos, using the same list conversion as
/// GetTypePropertiesNames.
/// </summary>
public virtual System.Collections.Generic.IList<Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy> GetAllParameters(Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data)
{
System.Collections.Generic.IList<Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy> ret = null;
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
System.Collections.Generic.IList<Autodesk.Revit.DB.ExternalDataPropertyInfo> propertyInfos = getManagedIExternalDataTypeServer().GetAllParameters(externalData);
ret = null;
global::Module1.ConvertPropertyInfoListToProxy(propertyInfos, ref ret, default(global::_api_publictype_tag_ilist));
System.GC.KeepAlive(this);
return ret;
}

/// <summary>
/// Uses the same conversions as OverrideGraphicsColor, minus the color; the boolean result passes
/// through unchanged.
/// </summary>
public virtual System.Boolean ResetGraphicsColorOverride(Autodesk.Revit.Proxy.DB.DocumentProxy doc, Autodesk.Revit.Proxy.DB.ViewProxy view, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data, Autodesk.Revit.Proxy.DB.ElementIdProxy handleInstanceId, System.Collections.Generic.IList<System.Int32> objectIds)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.View publicView = null;
global::Module1.ConvertViewProxyToPublic(view, ref publicView);
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
Autodesk.Revit.DB.ElementId instanceId = null;
global::Module1.ConvertElementIdProxyToPublic(handleInstanceId, ref instanceId);
System.Collections.Generic.IList<System.Int32> reObjectIds = null;
global::Module1.CopyIntListToPublic(objectIds, ref reObjectIds, default(global::_api_publictype_tag_ilist));
System.Boolean retVal = getManagedIExternalDataTypeServer().ResetGraphicsColorOverride(document, publicView, externalData, instanceId, reObjectIds);
System.GC.KeepAlive(this);
return retVal;
}

/// <summary>
/// Selection notification: the selected flag comes first and is passed through unchanged, and
/// unlike Preselected no view is involved; the object id list is converted to a public list before
/// the call.
/// </summary>
public virtual System.Boolean Selected(System.Boolean selected, Autodesk.Revit.Proxy.DB.DocumentProxy doc, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data, Autodesk.Revit.Proxy.DB.ElementIdProxy handleInstanceId, System.Collections.Generic.IList<System.Int32> objectIds)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
Autodesk.Revit.DB.ElementId instanceId = null;
global::Module1.ConvertElementIdProxyToPublic(handleInstanceId, ref instanceId);
System.Collections.Generic.IList<System.Int32> reObjectIds = null;
global::Module1.CopyIntListToPublic(objectIds, ref reObjectIds, default(global::_api_publictype_tag_ilist));
System.Boolean retVal = getManagedIExternalDataTypeServer().Selected(selected, document, externalData, instanceId, reObjectIds);
System.GC.KeepAlive(this);
return retVal;
}

/// <summary>
/// Preselection takes a view and a single integer object id instead of a list, so only the
/// document, view, data and instance id need converting.
/// </summary>
public virtual System.Boolean Preselected(System.Boolean preselected, Autodesk.Revit.Proxy.DB.DocumentProxy doc, Autodesk.Revit.Proxy.DB.ViewProxy view, Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data, Autodesk.Revit.Proxy.DB.ElementIdProxy handleInstanceId, System.Int32 objectId)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.View publicView = null;
global::Module1.ConvertViewProxyToPublic(view, ref publicView);
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
Autodesk.Revit.DB.ElementId instanceId = null;
global::Module1.ConvertElementIdProxyToPublic(handleInstanceId, ref instanceId);
System.Boolean retVal = getManagedIExternalDataTypeServer().Preselected(preselected, document, publicView, externalData, instanceId, objectId);
System.GC.KeepAlive(this);
return retVal;
}

/// <summary>
/// Returns the parameters of one object, chosen by objectKey, using the same property-info list
/// conversion as GetAllParameters.
/// </summary>
public virtual System.Collections.Generic.IList<Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy> GetObjectParameters(Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data, System.Int32 objectKey)
{
System.Collections.Generic.IList<Autodesk.Revit.Proxy.DB.ExternalDataPropertyInfoProxy> ret = null;
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
System.Collections.Generic.IList<Autodesk.Revit.DB.ExternalDataPropertyInfo> propertyInfos = getManagedIExternalDataTypeServer().GetObjectParameters(externalData, objectKey);
ret = null;
global::Module1.ConvertPropertyInfoListToProxy(propertyInfos, ref ret, default(global::_api_publictype_tag_ilist));
System.GC.KeepAlive(this);
return ret;
}

/// <summary>
/// Looks up one parameter value of an object; objectKey and both strings pass straight through, and
/// the server's string is returned unchanged.
/// </summary>
public virtual System.String GetParameterValue(Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data, System.Int32 objectKey, System.String paramCategory, System.String paramInternalName)
{
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
System.String retVal = getManagedIExternalDataTypeServer().GetParameterValue(externalData, objectKey, paramCategory, paramInternalName);
System.GC.KeepAlive(this);
return retVal;
}

/// <summary>
/// Maps an integer object key to the server's string id, and GetObjectKey below goes the other way;
/// the wrapper only forwards these calls, so any agreement between the two mappings rests with the
/// server.
/// </summary>
public virtual System.String GetExternalObjectId(Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data, System.Int32 objectKey)
{
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
System.String retVal = getManagedIExternalDataTypeServer().GetExternalObjectId(externalData, objectKey);
System.GC.KeepAlive(this);
return retVal;
}

/// <summary>
/// Same shape as GetExternalObjectId: only the data is converted, and the key and the returned
/// string pass through untouched.
/// </summary>
public virtual System.String GetExternalObjectOriginalId(Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data, System.Int32 objectKey)
{
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
System.String retVal = getManagedIExternalDataTypeServer().GetExternalObjectOriginalId(externalData, objectKey);
System.GC.KeepAlive(this);
return retVal;
}

/// <summary>
/// Maps a string id back to an integer key; the server's integer is returned unchanged.
/// </summary>
public virtual System.Int32 GetObjectKey(Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data, System.String externalObjectId)
{
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
System.Int32 retVal = getManagedIExternalDataTypeServer().GetObjectKey(externalData, externalObjectId);
System.GC.KeepAlive(this);
return retVal;
}

/// <summary>
/// Forwards the document-opened notification; the document is the only argument that needs
/// converting.
/// </summary>
public virtual void UpdateOnDocumentOpened(Autodesk.Revit.Proxy.DB.DocumentProxy doc)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
getManagedIExternalDataTypeServer().UpdateOnDocumentOpened(document);
System.GC.KeepAlive(this);
}

/// <summary>
/// Builds a data type from a source id string; the result is mapped to its proxy the same way as in
/// GetNewExternalDataType, with null staying null.
/// </summary>
public virtual Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy CreateExternalDataTypeFromSourceId(Autodesk.Revit.Proxy.DB.DocumentProxy doc, System.String sourceId)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.ExternalDataType retVal = getManagedIExternalDataTypeServer().CreateExternalDataTypeFromSourceId(document, sourceId);
Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy ret = null;
ret = retVal == null ? null : retVal.m_proxy;
System.GC.KeepAlive(this);
return ret;
}

/// <summary>
/// Returns the server's category string for an object key without any conversion of the result.
/// </summary>
public virtual System.String GetObjectCategory(Autodesk.Revit.Proxy.DB.ExternalDataTypeProxy data, System.Int32 objectKey)
{
Autodesk.Revit.DB.ExternalDataType externalData = null;
global::Module1.ConvertExternalDataTypeProxyToPublic(data, ref externalData);
System.String retVal = getManagedIExternalDataTypeServer().GetObjectCategory(externalData, objectKey);
System.GC.KeepAlive(this);
return retVal;
}

/// <summary>
/// Takes no arguments, so nothing is converted; the topic id string is returned exactly as the
/// server gives it.
/// </summary>
public virtual System.String GetTopicId()
{
System.String retVal = getManagedIExternalDataTypeServer().GetTopicId();
System.GC.KeepAlive(this);
return retVal;
}

/// <summary>
/// Converts the input point and forwards it; the server's adjusted point comes back through a
/// public out variable, which is then mapped onto adjustedPoint.
/// </summary>
public virtual System.Boolean AdjustLocalPointForMirroring(Autodesk.Revit.Proxy.DB.DocumentProxy doc, Autodesk.Revit.Proxy.DB.ViewProxy view, Autodesk.Revit.Proxy.DB.ElementIdProxy handleInstanceId, Autodesk.Revit.Proxy.DB.XYZProxy inPoint, out Autodesk.Revit.Proxy.DB.XYZProxy adjustedPoint)
{
Autodesk.Revit.DB.Document document = null;
global::Module1.ConvertDocumentProxyToPublic(doc, ref document);
Autodesk.Revit.DB.View publicView = null;
global::Module1.ConvertViewProxyToPublic(view, ref publicView);
Autodesk.Revit.DB.ElementId instanceId = null;
global::Module1.ConvertElementIdProxyToPublic(handleInstanceId, ref instanceId);
Autodesk.Revit.DB.XYZ point = null;
global::Module1.ConvertXYZProxyToPublic(inPoint, ref point);
Autodesk.Revit.DB.XYZ reAdjustedPoint = null;
System.Boolean retVal = getManagedIExternalDataTypeServer().AdjustLocalPointForMirroring(document, publicView, instanceId, point, out reAdjustedPoint);
// The out parameter must be assigned before the method returns: a null adjusted point becomes a
// null proxy, and otherwise getProxy() supplies the proxy, as with the Outline in GetOutline.
adjustedPoint = reAdjustedPoint == null ? null : reAdjustedPoint.getProxy();
System.GC.KeepAlive(this);
return retVal;
}

/// <summary>
/// Fetches the managed server from the inherited m_managedInstance with an as cast, which yields
/// null instead of throwing when the stored object is not an IExternalDataTypeServer; each method
/// above dereferences the result at once, so that case would show up as a NullReferenceException.
/// </summary>
internal Autodesk.Revit.DB.IExternalDataTypeServer getManagedIExternalDataTypeServer()
{
return m_managedInstance as Autodesk.Revit.DB.IExternalDataTypeServer;
}
}
}
