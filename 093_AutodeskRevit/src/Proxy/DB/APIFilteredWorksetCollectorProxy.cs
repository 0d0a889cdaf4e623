/*
 * Two owning proxies for native workset iterators, built the same way. Each stores the native
 * pointer given to its constructor, hands it out through getValidObject and frees it in
 * ReleaseUnmanagedResources. Neither has a weak reference, so after release any access throws
 * InvalidObjectExceptionProxy. Explicit Dispose deletes the native object. The finalizer instead
 * passes it to a DiscardedObjectsHospice when Module1.mij returns one.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ModelsService;
using Autodesk.Revit.DB.ModelsService.LATypes;
using Autodesk.Revit.Proxy;
using Autodesk.Revit.Proxy.DB.ModelsService;
using Autodesk.Revit.Proxy.Exceptions;

namespace Autodesk.Revit.Proxy.DB
{
	internal class FilteredWorksetIdIteratorProxy : IDisposable
	{
		/// <summary>
		/// Owned native iterator; null once released.
		/// </summary>
		protected unsafe global::FilteredWorksetIdIterator* m_pOwnedObject;

		/// <summary>
		/// The pointer is stored before the null check, so a null argument leaves the field null
		/// before ArgumentNullExceptionProxy is thrown. The finalizer still runs for an object
		/// whose constructor threw, and the null field makes that run do nothing.
		/// </summary>
		internal unsafe FilteredWorksetIdIteratorProxy(global::FilteredWorksetIdIterator* @object)
		{
			m_pOwnedObject = @object;
			if (@object == null)
			{
				throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\PersistenceDBAPI\\gensrc\\APIFilteredWorksetCollectorProxy.cpp", 34, "Autodesk::Revit::Proxy::DB::FilteredWorksetIdIteratorProxy::FilteredWorksetIdIteratorProxy"), "object");
			}
		}

		/// <summary>
		/// With disposing true, the pointer goes to mca and then to delete with size 16. From the
		/// finalizer it goes with the hospice to kxp when mij returns one. Failing that, it is
		/// deleted only if mii is true. The field is cleared afterwards in all three cases.
		/// </summary>
		internal virtual unsafe void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			global::FilteredWorksetIdIterator* ptr = m_pOwnedObject;
			if (ptr != null)
			{
				if (disposing)
				{
					global::FilteredWorksetIdIterator* ptr3 = ptr;
					global::Module1.mca(ptr3);
					global::Module1.delete(ptr3, 16uL);
				}
				else if (global::Module1.mij() != null)
				{
					global::DiscardedObjectsHospice* ptr2 = global::Module1.mbl(global::Module1.mij());
					ptr = m_pOwnedObject;
					global::Module1.kxp(ptr2, ptr);
				}
				else if (global::Module1.mii())
				{
					ptr = m_pOwnedObject;
					global::FilteredWorksetIdIterator* ptr3 = ptr;
					if (ptr3 != null)
					{
						global::Module1.mca(ptr3);
						global::Module1.delete(ptr3, 16uL);
					}
				}
				m_pOwnedObject = null;
			}
		}

		~FilteredWorksetIdIteratorProxy()
		{
			ReleaseUnmanagedResources(disposing: false);
		}

		/// <summary>
		/// There is no fallback: a null field always throws, for example when
		/// getNativeObjectAsFilteredWorksetIdIterator is called after Dispose.
		/// </summary>
		protected unsafe global::FilteredWorksetIdIterator* getValidObject()
		{
			global::FilteredWorksetIdIterator* ptr = m_pOwnedObject;
			if (ptr == null)
			{
				throw new InvalidObjectExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\PersistenceDBAPI\\gensrc\\APIFilteredWorksetCollectorProxy.cpp", 142, "Autodesk::Revit::Proxy::DB::FilteredWorksetIdIteratorProxy::getValidObject"), "Cannot access disposed object of type FilteredWorksetIdIterator.");
			}
			return ptr;
		}

		internal unsafe global::FilteredWorksetIdIterator* getNativeObjectAsFilteredWorksetIdIterator()
		{
			return getValidObject();
		}

		/// <summary>
		/// Both branches make the same release call with the flag passed through, because there is
		/// no weak reference to dispose.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseUnmanagedResources(disposing: true);
				return;
			}
			ReleaseUnmanagedResources(disposing: false);
		}

		/// <summary>
		/// The native object is already released, so suppressing the finalizer skips a second pass
		/// that would only find a null field.
		/// </summary>
		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
	internal class FilteredWorksetIteratorProxy : IDisposable
	{
		/// <summary>
		/// Owned native iterator; cleared to null by ReleaseUnmanagedResources.
		/// </summary>
		protected unsafe global::FilteredWorksetIterator* m_pOwnedObject;

		/// <summary>
		/// Storing before checking means a thrown ArgumentNullExceptionProxy leaves a null field
		/// for the finalizer to skip.
		/// </summary>
		internal unsafe FilteredWorksetIteratorProxy(global::FilteredWorksetIterator* @object)
		{
			m_pOwnedObject = @object;
			if (@object == null)
			{
				throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\PersistenceDBAPI\\gensrc\\APIFilteredWorksetCollectorProxy.cpp", 158, "Autodesk::Revit::Proxy::DB::FilteredWorksetIteratorProxy::FilteredWorksetIteratorProxy"), "object");
			}
		}

		/// <summary>
		/// The same three-way release as the id iterator, but using mcb for teardown and kxr for
		/// the hospice, with delete size 16. When mij returns null and mii is false, the native
		/// object is not freed, but the field is still cleared.
		/// </summary>
		internal virtual unsafe void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			global::FilteredWorksetIterator* ptr = m_pOwnedObject;
			if (ptr != null)
			{
				if (disposing)
				{
					global::FilteredWorksetIterator* ptr3 = ptr;
					global::Module1.mcb(ptr3);
					global::Module1.delete(ptr3, 16uL);
				}
				else if (global::Module1.mij() != null)
				{
					global::DiscardedObjectsHospice* ptr2 = global::Module1.mbl(global::Module1.mij());
					ptr = m_pOwnedObject;
					global::Module1.kxr(ptr2, ptr);
				}
				else if (global::Module1.mii())
				{
					ptr = m_pOwnedObject;
					global::FilteredWorksetIterator* ptr3 = ptr;
					if (ptr3 != null)
					{
						global::Module1.mcb(ptr3);
						global::Module1.delete(ptr3, 16uL);
					}
				}
				m_pOwnedObject = null;
			}
		}

		~FilteredWorksetIteratorProxy()
		{
			ReleaseUnmanagedResources(disposing: false);
		}

		/// <summary>
		/// Throws InvalidObjectExceptionProxy whenever the owned pointer is null, since this proxy
		/// has nothing to fall back on.
		/// </summary>
		protected unsafe global::FilteredWorksetIterator* getValidObject()
		{
			global::FilteredWorksetIterator* ptr = m_pOwnedObject;
			if (ptr == null)
			{
				throw new InvalidObjectExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\PersistenceDBAPI\\gensrc\\APIFilteredWorksetCollectorProxy.cpp", 266, "Autodesk::Revit::Proxy::DB::FilteredWorksetIteratorProxy::getValidObject"), "Cannot access disposed object of type FilteredWorksetIterator.");
			}
			return ptr;
		}

		internal unsafe global::FilteredWorksetIterator* getNativeObjectAsFilteredWorksetIterator()
		{
			return getValidObject();
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseUnmanagedResources(disposing: true);
				return;
			}
			ReleaseUnmanagedResources(disposing: false);
		}

		public void Dispose()
		{
			// Releases through the disposing path before the finalizer is suppressed.
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
