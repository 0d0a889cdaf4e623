/*
 * Proxy for a native TranslationUtility, held as an owned pointer or reached through a
 * TranslationUtilityWeakRef. getValidObject returns the owned pointer if set, otherwise the weak
 * reference's target, and throws InvalidObjectExceptionProxy if the result is null. Explicit
 * Dispose deletes an owned object and disposes the weak reference. The finalizer hands an owned
 * object to a DiscardedObjectsHospice, or deletes it when Module1.mii is true.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.Proxy.Exceptions;

namespace Autodesk.Revit.Proxy.DB
{
	internal class TranslationUtilityProxy : IDisposable
	{
		protected readonly Autodesk.Revit.TranslationUtilityWeakRef m_wpRefObject;

		protected unsafe global::TranslationUtility* m_pOwnedObject;

		/// <summary>
		/// On Dispose, the owned object goes to mbp and then to delete with size 16. In the
		/// finalizer, kxf receives it with the hospice from mij when available. Otherwise it is
		/// deleted only if mii is true. The field ends null in all branches.
		/// </summary>
		internal virtual unsafe void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			global::TranslationUtility* ptr = m_pOwnedObject;
			if (ptr != null)
			{
				if (disposing)
				{
					global::TranslationUtility* ptr3 = ptr;
					global::Module1.mbp(ptr3);
					global::Module1.delete(ptr3, 16uL);
				}
				else if (global::Module1.mij() != null)
				{
					global::DiscardedObjectsHospice* ptr2 = global::Module1.mbl(global::Module1.mij());
					ptr = m_pOwnedObject;
					global::Module1.kxf(ptr2, ptr);
				}
				else if (global::Module1.mii())
				{
					ptr = m_pOwnedObject;
					global::TranslationUtility* ptr3 = ptr;
					if (ptr3 != null)
					{
						global::Module1.mbp(ptr3);
						global::Module1.delete(ptr3, 16uL);
					}
				}
				m_pOwnedObject = null;
			}
		}

		~TranslationUtilityProxy()
		{
			ReleaseUnmanagedResources(disposing: false);
		}

		public unsafe bool IsValidObject
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// True while an object is owned; otherwise it reflects isValid on the weak
				// reference.
				bool result = m_pOwnedObject != null || m_wpRefObject.isValid();
				GC.KeepAlive(this);
				return result;
			}
		}

		protected unsafe global::TranslationUtility* getValidObject()
		{
			global::TranslationUtility* ptr = m_pOwnedObject;
			// The weak reference is consulted only when nothing is owned.
			global::TranslationUtility* result = ((ptr != null) ? ptr : m_wpRefObject.getValidPtr());
			if (result == null)
			{
				throw new InvalidObjectExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\PersistenceDBAPI\\gensrc\\APIDocTranslateUtilProxy.cpp", 99, "Autodesk::Revit::Proxy::DB::TranslationUtilityProxy::getValidObject"), "Cannot access disposed object of type TranslationUtility.");
			}
			GC.KeepAlive(this);
			return result;
		}

		internal unsafe global::TranslationUtility* getNativeObjectAsTranslationUtility()
		{
			return getValidObject();
		}

		/// <summary>
		/// Owned release first, then the weak reference in finally, so a throw from the release
		/// still disposes it. The finalizer path skips the weak reference.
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
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
