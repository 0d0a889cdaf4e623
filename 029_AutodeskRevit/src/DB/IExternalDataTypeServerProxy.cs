/*
 * Adapts a native data-type server wrapper to IExternalDataTypeServer by casting it with `as` and
 * passing it to the IExternalServerProxy base. A wrapper of another type reaches the base as null.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.Proxy.DB;

namespace Autodesk.Revit.DB
{
  internal class IExternalDataTypeServerProxy :Autodesk.Revit.DB.ExternalService.IExternalServerProxy ,IExternalDataTypeServer
  {
    #region Constructor, Destructor, and Finalizer

    internal IExternalDataTypeServerProxy(object pNativeWrapper):base(pNativeWrapper as IExternalDataTypeServerNativeWrapper)
    {
    }

    #endregion

    #region IExternalDataTypeServerProxy implementation

    internal Autodesk.Revit.Proxy.DB.IExternalDataTypeServerNativeWrapper getProxyAsIExternalDataTypeServerBase()
    {
      return getProxy () as Autodesk.Revit.Proxy.DB.IExternalDataTypeServerNativeWrapper;
    }

    #endregion
  }

}
