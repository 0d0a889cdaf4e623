/*
 * Proxy for a native FilteredWorksetCollector, reached through an owned pointer or a
 * FilteredWorksetCollectorWeakRef. Access goes through getValidObject, which prefers the owned
 * pointer, falls back to the weak reference, and throws InvalidObjectExceptionProxy if both come
 * up empty. Dispose deletes an owned collector and disposes the weak reference. The finalizer only
 * releases the owned collector, through a DiscardedObjectsHospice or, when Module1.mii is true, by
 * deletion.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ModelsService;
using Autodesk.Revit.DB.ModelsService.LATypes;
using Autodesk.Revit.Intf;
using Autodesk.Revit.Proxy;
using Autodesk.Revit.Proxy.DB.ModelsService;
using Autodesk.Revit.Proxy.Exceptions;

namespace Autodesk.Revit.Proxy.DB
{
	internal class FilteredWorksetCollectorProxy : IDisposable
	{
		protected readonly Autodesk.Revit.FilteredWorksetCollectorWeakRef m_wpRefObject;

		protected unsafe global::FilteredWorksetCollector* m_pOwnedObject;

		/// <summary>
		/// Disposing passes the collector to mha and then to delete with size 56. Finalizing hands
		/// it with the hospice from mij to kxt. If there is no hospice, it deletes only when mii is
		/// true. The field is set to null in every branch, so repeated calls stop at the first
		/// check.
		/// </summary>
		internal virtual unsafe void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			global::FilteredWorksetCollector* ptr = m_pOwnedObject;
			if (ptr != null)
			{
				if (disposing)
				{
					global::FilteredWorksetCollector* ptr3 = ptr;
					global::Module1.mha(ptr3);
					global::Module1.delete(ptr3, 56uL);
				}
				else if (global::Module1.mij() != null)
				{
					global::DiscardedObjectsHospice* ptr2 = global::Module1.mbl(global::Module1.mij());
					ptr = m_pOwnedObject;
					global::Module1.kxt(ptr2, ptr);
				}
				else if (global::Module1.mii())
				{
					ptr = m_pOwnedObject;
					global::FilteredWorksetCollector* ptr3 = ptr;
					if (ptr3 != null)
					{
						global::Module1.mha(ptr3);
						global::Module1.delete(ptr3, 56uL);
					}
				}
				m_pOwnedObject = null;
			}
		}

		~FilteredWorksetCollectorProxy()
		{
			ReleaseUnmanagedResources(disposing: false);
		}

		public unsafe bool IsValidObject
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Short-circuits on an owned collector, so isValid on the weak reference runs only
				// for a borrowed one.
				bool result = m_pOwnedObject != null || m_wpRefObject.isValid();
				GC.KeepAlive(this);
				return result;
			}
		}

		protected unsafe global::FilteredWorksetCollector* getValidObject()
		{
			global::FilteredWorksetCollector* ptr = m_pOwnedObject;
			// For example, a proxy that owns nothing returns whatever m_wpRefObject.getValidPtr()
			// gives after that method's own validation.
			global::FilteredWorksetCollector* result = ((ptr != null) ? ptr : m_wpRefObject.getValidPtr());
			if (result == null)
			{
				throw new InvalidObjectExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\PersistenceDBAPI\\gensrc\\APIFilteredWorksetCollectorProxy.cpp", 512, "Autodesk::Revit::Proxy::DB::FilteredWorksetCollectorProxy::getValidObject"), "Cannot access disposed object of type FilteredWorksetCollector.");
			}
			GC.KeepAlive(this);
			return result;
		}

		internal unsafe global::FilteredWorksetCollector* getNativeObjectAsFilteredWorksetCollector()
		{
			return getValidObject();
		}

		/// <summary>
		/// The weak reference is disposed in finally so that it is released even if the native
		/// release throws. On the finalizer path it is not touched.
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
			// Keeps this object alive until both the release and the suppression have completed.
			GC.KeepAlive(this);
		}
	}
}
