/*
 * Owns one native ExternalDataManagerCommand created by Module1.ofn, either from an
 * ExternalDataManagerCommandIdProxy or from another ExternalDataManagerCommandProxy.
 * getNativeObjectAsExternalDataManagerCommand hands the pointer out through getValidObject, which
 * throws InvalidObjectExceptionProxy once the field is null. Dispose() calls Dispose(true),
 * suppresses finalization and keeps the proxy alive through the call. Dispose(bool) forwards the
 * flag to ReleaseUnmanagedResources, which releases the pointer now, parks it in the hospice or
 * leaves it, and then clears the field.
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
    internal class ExternalDataManagerCommandProxy : IDisposable
    {
		#region Constructors/Static Fields
		internal unsafe ExternalDataManagerCommandProxy(ExternalDataManagerCommandIdProxy id)
		{
			// The result is stored without a null check; if Module1.ofn returns null, the proxy
			// starts out in the state getValidObject reports as disposed.
			m_pOwnedObject = Module1.ofn(id);
			// KeepAlive holds the proxy reachable until the pointer has been stored.
			GC.KeepAlive(this);
		}

		internal unsafe ExternalDataManagerCommandProxy(ExternalDataManagerCommandProxy other)
		{
			m_pOwnedObject = Module1.ofn(other);
			GC.KeepAlive(this);
		}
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
          ExternalDataManagerCommand* ownedInstance;

          ExternalDataManagerCommand* externalDataManagerCommand = m_pOwnedObject;
          if (externalDataManagerCommand != null)
          {
            // With disposing true the pointer goes to Module1.sno, then to Module1.delete with 40.
            // With disposing false it goes to the hospice from Module1.sjr via Module1.pwm if
            // Module1.uoj() is non-null; otherwise it gets the same sno/delete pair if
            // Module1.uoi() is true, and otherwise no call touches it.
            if (disposing)
            {
              ExternalDataManagerCommand* nativeInstance = externalDataManagerCommand;
              Module1.sno(nativeInstance);
              Module1.delete((void*) nativeInstance, (ulong) 40);
            }
            else if (Module1.uoj() != null)
            {
              DiscardedObjectsHospice* pNativeDiscardedProxyOwnedObjectHospice = Module1.sjr(Module1.uoj());
              // The field is re-read here instead of using the local copy; both hold the same
              // value, since nothing in between assigns it.
              externalDataManagerCommand = m_pOwnedObject;
              Module1.pwm(pNativeDiscardedProxyOwnedObjectHospice, externalDataManagerCommand);
            }
            else if (Module1.uoi())
            {
              externalDataManagerCommand = m_pOwnedObject;
              ownedInstance = externalDataManagerCommand;
              if (ownedInstance != null)
              {
                Module1.sno(ownedInstance);
                Module1.delete((void*) ownedInstance, (ulong) 40);
              }
            }
            // The field is reset in every branch, so on later calls ReleaseUnmanagedResources does
            // nothing and getValidObject throws.
            m_pOwnedObject = (ExternalDataManagerCommand*) 0;
          }
		}
        #endregion

		protected unsafe ExternalDataManagerCommand* getValidObject()
		{
			// A zero pointer is the null test. After Dispose this always throws; for example,
			// Dispose() followed by getNativeObjectAsExternalDataManagerCommand() ends here.
			if (m_pOwnedObject == (ExternalDataManagerCommand*) 0L)
			throw new InvalidObjectExceptionProxy(new Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\gensrc\\APIExternalDataMgrCommandProxy.cpp", 293, "Autodesk::Revit::Proxy::UI::ExternalDataManagerCommandProxy::getValidObject"), "Cannot access disposed object of type ExternalDataManagerCommand.");
			return m_pOwnedObject;
		}

		/// <summary>
		/// Extract internal ExternalDataManagerCommand from this proxy.
		/// </summary>
		internal unsafe ExternalDataManagerCommand* getNativeObjectAsExternalDataManagerCommand()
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
          // The two branches differ only in the flag they forward; there is no weak handle or base
          // class to dispose here.
          if (disposing)
          {
			this.ReleaseUnmanagedResources(true);
          }
          else
          {
			this.ReleaseUnmanagedResources(false);
          }
		}
		#endregion
		#endregion

		#region Class Data
		protected unsafe ExternalDataManagerCommand* m_pOwnedObject;
		#endregion

		#region Class Implementation
		#region IDispose Members

		/// <summary>
		/// Releases the unmanaged resources used by ExternalDataManagerCommandProxy and optionally releases the managed resources.
		/// </summary>
		//// <remarks>
		/// Unlike .Net in which a finalizer only cleans unmanaged resource. Our managed wrapper maintains ownership of unmanaged
		/// pointer, so we need to manage cleaning of any unmanaged pointer in Dispose as well.
		/// </remarks>
		public void Dispose()
		{
			this.Dispose(true);
			// SuppressFinalize follows the explicit release so the runtime does not finalize this
			// object afterwards, and KeepAlive keeps it reachable until both calls finish.
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
		#endregion
		#endregion
	}
}
