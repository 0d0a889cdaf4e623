/*
 * Gives access to a native ExternalDataManagerUtils through either an owned pointer or an
 * ExternalDataManagerUtilsHandle. getValidObject returns the owned pointer when it is set,
 * otherwise asks the handle's getValidPtr, and throws InvalidObjectExceptionProxy if both give
 * null; IsValidObject checks the same two sources without throwing. ReleaseUnmanagedResources
 * disposes only the owned pointer, choosing its route by the disposing flag, Module1.uoj and
 * Module1.uoi. The disposing path of Dispose also disposes the handle afterwards.
 */
using System;
using Autodesk.Revit;
using Proxy.Common;
using Proxy.UnmanagedProxy;
using Proxy.UnmanagedProxy.GenericProxies;
using Autodesk.Revit.Proxy.DB;
using Autodesk.Revit.Proxy.DB.Interior;
using Autodesk.Revit.Proxy.Creation.Document;
using Autodesk.Revit.Proxy.Creation.Application;
using Autodesk.Revit.Proxy.Common;
using Autodesk.Revit.Proxy.Exceptions;
using Autodesk.Revit.Proxy.DB.ExtensibleStorage.Tasks;
using Autodesk.Revit.Proxy;
using Autodesk.Revit.Proxy.DB.Analytical;
using Autodesk.Revit.Proxy.PDP;
using System.Runtime.InteropServices;
using Autodesk.Revit.Proxy.DB.ExtensibleStorage;
using Autodesk.Revit.Proxy.DB.Architecture;
using Autodesk.Revit.Proxy.DB.Areas;
using Autodesk.Revit.Proxy.DB.Electrical;
using Autodesk.Revit.Proxy.DB.FabricationPart;
using Autodesk.Revit.Proxy.DB.Fabrication;
using Autodesk.Revit.Proxy.DB.Filters;
using Autodesk.Revit.Proxy.DB.Lighting;
using Autodesk.Revit.Proxy.DB.Mechanical;
using Autodesk.Revit.Proxy.DB.Plumbing;
using Autodesk.Revit.Proxy.DB.Structure;
using Autodesk.Revit.Proxy.UI.Events;
namespace Autodesk.Revit.Proxy.UI
{
    internal class ExternalDataManagerUtilsProxy : IDisposable
    {
      #region Class Data
      /// <summary>
      /// Readonly, so it can only be set during construction. It is the fallback source for
      /// getValidObject and IsValidObject and is disposed on the disposing path.
      /// </summary>
      protected readonly Autodesk.Revit.ExternalDataManagerUtilsHandle m_wpRefObject = default(Autodesk.Revit.ExternalDataManagerUtilsHandle);
      /// <summary>
      /// The owned pointer; when it is non-null it takes precedence over the handle.
      /// </summary>
      protected unsafe ExternalDataManagerUtils* m_pOwnedObject;
      #endregion
 
		#region Internal Methods
		#region Dispose

		private void InternalDispose()
		{
			this.ReleaseUnmanagedResources(true);
		}

		private void InternalFinalize()
		{
			this.ReleaseUnmanagedResources(false);
		}

		virtual internal unsafe void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
          ExternalDataManagerUtils* ownedInstance;

          ExternalDataManagerUtils* externalDataManagerUtils = m_pOwnedObject;
          if (externalDataManagerUtils != null)
          {
            // With disposing true the pointer goes to Module1.sns and then to Module1.delete with
            // 16. With disposing false it goes to the hospice via Module1.pxa if Module1.uoj() is
            // non-null, otherwise through the sns/delete pair if Module1.uoi() is true, and
            // otherwise nowhere. No branch touches the handle.
            if (disposing)
            {
              ExternalDataManagerUtils* nativeInstance = externalDataManagerUtils;
              Module1.sns(nativeInstance);
              Module1.delete((void*) nativeInstance, (ulong) 16);
            }
            else if (Module1.uoj() != null)
            {
              DiscardedObjectsHospice* pNativeDiscardedProxyOwnedObjectHospice = Module1.sjr(Module1.uoj());
              externalDataManagerUtils = m_pOwnedObject;
              Module1.pxa(pNativeDiscardedProxyOwnedObjectHospice, externalDataManagerUtils);
            }
            else if (Module1.uoi())
            {
              externalDataManagerUtils = m_pOwnedObject;
              ownedInstance = externalDataManagerUtils;
              if (ownedInstance != null)
              {
                Module1.sns(ownedInstance);
                Module1.delete((void*) ownedInstance, (ulong) 16);
              }
            }
            // Only the owned pointer is cleared, so afterwards getValidObject can still succeed if
            // the handle yields a pointer.
            m_pOwnedObject = (ExternalDataManagerUtils*) 0;
          }
		}
        #endregion
		public unsafe bool IsValidObject  { [return: MarshalAs(UnmanagedType.U1)] get
		{
          bool isValid;

          // An owned pointer counts as valid on its own, and only when it is null does the handle
          // decide. For example, after ReleaseUnmanagedResources the result is whatever
          // m_wpRefObject.isValid() returns.
          if (m_pOwnedObject != (ExternalDataManagerUtils*) 0)
          {
            isValid = true;
          }
          else
          {
            isValid = m_wpRefObject.isValid();
          }

          // Keeps the proxy reachable until the check is done.
          GC.KeepAlive(this);
          return isValid;
		}
		}

		protected unsafe ExternalDataManagerUtils* getValidObject()
		{
          ExternalDataManagerUtils* pOwnedObject;

          ExternalDataManagerUtils* externalDataManagerUtils = m_pOwnedObject;
          if (externalDataManagerUtils != (ExternalDataManagerUtils*) null)
          {
            pOwnedObject = externalDataManagerUtils;
          }
          else
          {
            // In the fallback, ExternalDataManagerUtilsHandle.getValidPtr validates both the link
            // and the resolved pointer before returning it.
            pOwnedObject = m_wpRefObject.getValidPtr();
          }
          // A null from both sources ends in the exception.
          if (pOwnedObject == (ExternalDataManagerUtils*) 0L)
          throw new InvalidObjectExceptionProxy(new Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\gensrc\\APIExternalDataMgrUtilsProxy.cpp", 190, "Autodesk::Revit::Proxy::UI::ExternalDataManagerUtilsProxy::getValidObject"), "Cannot access disposed object of type ExternalDataManagerUtils.");
          GC.KeepAlive(this);
          return pOwnedObject;
		}

		/// <summary>
		/// Extract internal ExternalDataManagerUtils from this proxy.
		/// </summary>
		internal unsafe ExternalDataManagerUtils* getNativeObjectAsExternalDataManagerUtils()
		{
			return this.getValidObject();
		}
		#endregion

		#region Protected Members
		#region Dispose

		/// <summary>
		/// <see cref="Autodesk.Revit.DB.APIObject.Dispose(Boolean)" />
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
          if (disposing)
          {
              // The try/finally disposes the handle even when releasing the owned pointer throws;
              // the false path leaves the handle as it is.
              try
              {
                  this.ReleaseUnmanagedResources(true);
              }
              finally
              {
                  ((IDisposable) m_wpRefObject).Dispose();
              }
          }
          else
          {
				this.ReleaseUnmanagedResources(false);
          }
		}
    #endregion
    #endregion

    #region Class Implementation
    #region IDispose Members

    /// <summary>
    /// Releases the unmanaged resources used by ExternalDataManagerUtilsProxy and optionally releases the managed resources.
    /// </summary>
    //// <remarks>
    /// Unlike .Net in which a finalizer only cleans unmanaged resource. Our managed wrapper maintains ownership of unmanaged
    /// pointer, so we need to manage cleaning of any unmanaged pointer in Dispose as well.
    /// </remarks>
    public void Dispose()
    {
      this.Dispose(true);
      // SuppressFinalize comes after the release, so the runtime skips finalizing this object, and
      // KeepAlive keeps it reachable until that point.
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
    }
    #endregion

    #endregion
  }
}
