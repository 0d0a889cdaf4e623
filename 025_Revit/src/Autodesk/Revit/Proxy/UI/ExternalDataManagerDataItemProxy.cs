/*
 * Owns one native ExternalDataManagerDataItem that Module1.ofp builds from a long id or from
 * another ExternalDataManagerDataItemProxy. getNativeObjectAsExternalDataManagerDataItem hands the
 * pointer out through getValidObject until ReleaseUnmanagedResources has cleared it; after that,
 * access throws InvalidObjectExceptionProxy. Public Dispose runs the release with disposing true
 * and suppresses finalization. The false path, taken from InternalFinalize, chooses between the
 * hospice, direct release and no release by Module1.uoj and Module1.uoi.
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
    internal class ExternalDataManagerDataItemProxy : IDisposable
    {
		#region Constructors/Static Fields
		internal unsafe ExternalDataManagerDataItemProxy(long id)
		{
			// Any id value is passed straight to Module1.ofp, and the result is stored unchecked,
			// so a null result makes getValidObject throw on first use.
			m_pOwnedObject = Module1.ofp(id);
			// Keeps this proxy reachable until the owned pointer is in its field.
			GC.KeepAlive(this);
		}

		internal unsafe ExternalDataManagerDataItemProxy(ExternalDataManagerDataItemProxy other)
		{
			m_pOwnedObject = Module1.ofp(other);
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
          ExternalDataManagerDataItem* ownedInstance;

          ExternalDataManagerDataItem* externalDataManagerDataItem = m_pOwnedObject;
          if (externalDataManagerDataItem != null)
          {
            // With disposing true the pointer gets Module1.snp and then Module1.delete with 96.
            // With disposing false, the hospice from Module1.sjr takes it via Module1.pwq when
            // Module1.uoj() is non-null; failing that, Module1.uoi() returning true runs the
            // snp/delete pair; failing both, the pointer is cleared from the field without any
            // call.
            if (disposing)
            {
              ExternalDataManagerDataItem* nativeInstance = externalDataManagerDataItem;
              Module1.snp(nativeInstance);
              Module1.delete((void*) nativeInstance, (ulong) 96);
            }
            else if (Module1.uoj() != null)
            {
              DiscardedObjectsHospice* pNativeDiscardedProxyOwnedObjectHospice = Module1.sjr(Module1.uoj());
              // Re-reading m_pOwnedObject gives the same value as the local copy, since nothing in
              // between writes the field.
              externalDataManagerDataItem = m_pOwnedObject;
              Module1.pwq(pNativeDiscardedProxyOwnedObjectHospice, externalDataManagerDataItem);
            }
            else if (Module1.uoi())
            {
              externalDataManagerDataItem = m_pOwnedObject;
              ownedInstance = externalDataManagerDataItem;
              if (ownedInstance != null)
              {
                Module1.snp(ownedInstance);
                Module1.delete((void*) ownedInstance, (ulong) 96);
              }
            }
            // Clearing after every branch means a second call fails the outer null check and skips
            // everything.
            m_pOwnedObject = (ExternalDataManagerDataItem*) 0;
          }
		}
        #endregion

		protected unsafe ExternalDataManagerDataItem* getValidObject()
		{
			// Null means released or never created; either way the caller gets
			// InvalidObjectExceptionProxy instead of a native pointer.
			if (m_pOwnedObject == (ExternalDataManagerDataItem*) 0L)
			throw new InvalidObjectExceptionProxy(new Proxy.Exceptions.FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\gensrc\\APIExternalDataMgrDataItemProxy.cpp", 559, "Autodesk::Revit::Proxy::UI::ExternalDataManagerDataItemProxy::getValidObject"), "Cannot access disposed object of type ExternalDataManagerDataItem.");
			return m_pOwnedObject;
		}

		/// <summary>
		/// Extract internal ExternalDataManagerDataItem from this proxy.
		/// </summary>
		internal unsafe ExternalDataManagerDataItem* getNativeObjectAsExternalDataManagerDataItem()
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
          // Only the forwarded flag differs; this class has no base Dispose or weak handle to
          // chain.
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
		protected unsafe ExternalDataManagerDataItem* m_pOwnedObject;
		#endregion

		#region Class Implementation
		#region IDispose Members

		/// <summary>
		/// Releases the unmanaged resources used by ExternalDataManagerDataItemProxy and optionally releases the managed resources.
		/// </summary>
		//// <remarks>
		/// Unlike .Net in which a finalizer only cleans unmanaged resource. Our managed wrapper maintains ownership of unmanaged
		/// pointer, so we need to manage cleaning of any unmanaged pointer in Dispose as well.
		/// </remarks>
		public void Dispose()
		{
			this.Dispose(true);
			// Once Dispose(true) has run, SuppressFinalize stops the runtime from finalizing this
			// object later, and KeepAlive prevents collection until these calls return.
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
		#endregion
		#endregion
	}
}
