using System;
using System.Security;

namespace Autodesk.Revit.DB
{
/// <summary>
/// ExternalDataTypeServerFailureResolution class to be used as generic failure definition resolution for external data
/// </summary>
public class ExternalDataTypeServerFailureResolution : Autodesk.Revit.DB.FailureResolution
{
/// <summary>
/// If the object is not an ExternalDataTypeServerFailureResolutionProxy, the base class receives
/// null.
/// </summary>
internal ExternalDataTypeServerFailureResolution(System.Object proxy)
: base(proxy as Autodesk.Revit.Proxy.DB.ExternalDataTypeServerFailureResolutionProxy)
{
}

/// <summary>
/// Returns null when the stored proxy is of a different type.
/// </summary>
internal Autodesk.Revit.Proxy.DB.ExternalDataTypeServerFailureResolutionProxy getProxyAsExternalDataTypeServerFailureResolutionProxy()
{
return getProxy() as Autodesk.Revit.Proxy.DB.ExternalDataTypeServerFailureResolutionProxy;
}
}
}
