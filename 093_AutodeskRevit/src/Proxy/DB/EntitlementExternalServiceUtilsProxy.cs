/*
 * Proxy for a native EntitlementExternalServiceUtils, held either as an owned pointer or through
 * an EntitlementServiceUtilsWeakRef. IsValidObject and getValidObject check the owned pointer
 * first and the weak reference second. getValidObject throws InvalidObjectExceptionProxy when
 * neither yields an object. Dispose frees an owned object and then the weak reference. The
 * finalizer frees only the owned object, either through a DiscardedObjectsHospice or by direct
 * deletion when Module1.mii allows it.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.Proxy.Exceptions;

namespace Autodesk.Revit.Proxy.DB
{
	internal class EntitlementExternalServiceUtilsProxy : IDisposable
	{
		protected readonly Autodesk.Revit.EntitlementServiceUtilsWeakRef m_wpRefObject;

		protected unsafe global::EntitlementExternalServiceUtils* m_pOwnedObject;

		/// <summary>
		/// With disposing true, the owned object goes to mbt and then to delete with size 16. In
		/// the finalizer, kxj receives it with the hospice from mij, if there is one. Otherwise it
		/// is deleted only when mii is true. The field is cleared afterwards, so a repeat call
		/// finds null and returns.
		/// </summary>
		internal virtual unsafe void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			global::EntitlementExternalServiceUtils* ptr = m_pOwnedObject;
			if (ptr != null)
			{
				if (disposing)
				{
					global::EntitlementExternalServiceUtils* ptr3 = ptr;
					global::Module1.mbt(ptr3);
					global::Module1.delete(ptr3, 16uL);
				}
				else if (global::Module1.mij() != null)
				{
					global::DiscardedObjectsHospice* ptr2 = global::Module1.mbl(global::Module1.mij());
					ptr = m_pOwnedObject;
					global::Module1.kxj(ptr2, ptr);
				}
				else if (global::Module1.mii())
				{
					ptr = m_pOwnedObject;
					global::EntitlementExternalServiceUtils* ptr3 = ptr;
					if (ptr3 != null)
					{
						global::Module1.mbt(ptr3);
						global::Module1.delete(ptr3, 16uL);
					}
				}
				m_pOwnedObject = null;
			}
		}

		~EntitlementExternalServiceUtilsProxy()
		{
			ReleaseUnmanagedResources(disposing: false);
		}

		public unsafe bool IsValidObject
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// The owned pointer alone makes this true; only without it does the weak reference
				// decide.
				bool result = m_pOwnedObject != null || m_wpRefObject.isValid();
				GC.KeepAlive(this);
				return result;
			}
		}

		protected unsafe global::EntitlementExternalServiceUtils* getValidObject()
		{
			global::EntitlementExternalServiceUtils* ptr = m_pOwnedObject;
			// An owned object is used without consulting the weak reference. Otherwise the result
			// comes from getValidPtr on the weak reference, whose checks run before the null test
			// below.
			global::EntitlementExternalServiceUtils* result = ((ptr != null) ? ptr : m_wpRefObject.getValidPtr());
			if (result == null)
			{
				throw new InvalidObjectExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\PersistenceDBAPI\\gensrc\\APIEntitlementExternalServiceUtilsProxy.cpp", 155, "Autodesk::Revit::Proxy::DB::EntitlementExternalServiceUtilsProxy::getValidObject"), "Cannot access disposed object of type EntitlementExternalServiceUtils.");
			}
			GC.KeepAlive(this);
			return result;
		}

		internal unsafe global::EntitlementExternalServiceUtils* getNativeObjectAsEntitlementExternalServiceUtils()
		{
			return getValidObject();
		}

		/// <summary>
		/// The finally block disposes the weak reference even if releasing the owned object throws.
		/// The finalizer branch leaves the weak reference to its own finalizer.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseUnmanagedResources(disposing: true);
				}
				finally
				{
					((global::System.IDisposable)m_wpRefObject).Dispose();
				}
			}
			else
			{
				ReleaseUnmanagedResources(disposing: false);
			}
		}

		public void Dispose()
		{
			// Dispose(true) releases the owned object and the weak reference before finalization
			// is suppressed, so the finalizer has nothing left to do.
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
