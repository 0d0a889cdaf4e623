/*
 * Owns one native ExternalDataManagerTool, made by Module1.ofr from an
 * ExternalDataManagerCommandIdProxy or from another ExternalDataManagerToolProxy. Callers get the
 * pointer from getNativeObjectAsExternalDataManagerTool, which goes through getValidObject and
 * throws InvalidObjectExceptionProxy once the field is null. Release flows from Dispose() or
 * InternalFinalize into ReleaseUnmanagedResources, where the disposing flag together with
 * Module1.uoj and Module1.uoi picks one of three outcomes before the field is cleared.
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
    internal class ExternalDataManagerToolProxy : IDisposable
    {
		#region Constructors/Static Fields
		internal unsafe ExternalDataManagerToolProxy(ExternalDataManagerCommandIdProxy commandId)
		{
			// The result of Module1.ofr is stored without a null check; a null result leaves the
			// proxy looking disposed to getValidObject.
			m_pOwnedObject = Module1.ofr(commandId);
			// KeepAlive here prevents the proxy from being collected before the constructor has
			// stored the pointer.
			GC.KeepAlive(this);
		}

		internal unsafe ExternalDataManagerToolProxy(ExternalDataManagerToolProxy other)
		{
			m_pOwnedObject = Module1.ofr(other);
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
          ExternalDataManagerTool* ownedInstance;

          ExternalDataManagerTool* externalDataManagerTool = m_pOwnedObject;
          if (externalDataManagerTool != null)
          {
            // In the first outcome, explicit disposal, the pointer goes to Module1.snq and then to
            // Module1.delete with 24. In the second, disposing false with Module1.uoj() non-null,
            // the hospice from Module1.sjr gets the pointer through Module1.pww. In the third,
            // Module1.uoi() true, it gets the snq/delete pair as in the first. If none applies, no
            // call is made on the pointer.
            if (disposing)
            {
              ExternalDataManagerTool* nativeInstance = externalDataManagerTool;
              Module1.snq(nativeInstance);
              Module1.delete((void*) nativeInstance, (ulong) 24);
            }
            else if (Module1.uoj() != null)
            {
              DiscardedObjectsHospice* pNativeDiscardedProxyOwnedObjectHospice = Module1.sjr(Module1.uoj());
              // This re-read of the field yields the local copy's value, as no code between the
              // two assigns it.
              externalDataManagerTool = m_pOwnedObject;
              Module1.pww(pNativeDiscardedProxyOwnedObjectHospice, externalDataManagerTool);
            }
            else if (Module1.uoi())
            {
              externalDataManagerTool = m_pOwnedObject;
              ownedInstance = externalDataManagerTool;
              if (ownedInstance != null)
              {
                Module1.snq(ownedInstance);
                Module1.delete((void*) ownedInstance, (ulong) 24);
              }
            }
            // The field is set to null after every branch, so a second release call fails the
            // outer check and does nothing.
            m_pOwnedObject = (ExternalDataManagerTool*) 0;
          }
		}
        #endregion

		protected unsafe ExternalDataManagerTool* getValidObject()
		{
			// After Dispose() the field is null, so any getNativeObjectAsExternalDataManagerTool
			// call ends here with the exception.
			if (m_pOwnedObject == (ExternalDataManagerTool*) 0L)
			throw new InvalidObjectExceptionProxy(new Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\gensrc\\APIExternalDataMgrToolProxy.cpp", 175, "Autodesk::Revit::Proxy::UI::ExternalDataManagerToolProxy::getValidObject"), "Cannot access disposed object of type ExternalDataManagerTool.");
			return m_pOwnedObject;
		}

		/// <summary>
		/// Extract internal ExternalDataManagerTool from this proxy.
		/// </summary>
		internal unsafe ExternalDataManagerTool* getNativeObjectAsExternalDataManagerTool()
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
          // The flag is forwarded unchanged; nothing else is disposed, as this proxy has no handle
          // or base class to chain.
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
		protected unsafe ExternalDataManagerTool* m_pOwnedObject;
		#endregion

		#region Class Implementation
		#region IDispose Members

		/// <summary>
		/// Releases the unmanaged resources used by ExternalDataManagerToolProxy and optionally releases the managed resources.
		/// </summary>
		//// <remarks>
		/// Unlike .Net in which a finalizer only cleans unmanaged resource. Our managed wrapper maintains ownership of unmanaged
		/// pointer, so we need to manage cleaning of any unmanaged pointer in Dispose as well.
		/// </remarks>
		public void Dispose()
		{
			this.Dispose(true);
			// SuppressFinalize after the release stops a later finalization of this object, and
			// KeepAlive keeps it reachable until then.
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
		#endregion
		#endregion
	}
}
