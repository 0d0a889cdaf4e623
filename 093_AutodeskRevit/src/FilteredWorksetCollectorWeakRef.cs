/*
 * Wraps a native weak pointer to a FilteredWorksetCollector. assign allocates an 8-byte weak
 * pointer and links it to the target, getValidPtr reads the target back with validation, and
 * deleteWeakPointer releases it. assign drops any earlier weak pointer first, so an instance holds
 * at most one. The finalizer and Dispose both end in deleteWeakPointer.
 */
using Autodesk.Revit.DB.ModelsService.LATypes;
using Autodesk.Revit.Proxy;
using Autodesk.Revit.Proxy.DB.ModelsService;
using System.Runtime.CompilerServices;

namespace Autodesk.Revit
{
	internal class FilteredWorksetCollectorWeakRef : global::System.IDisposable
	{
		private unsafe FilteredWorksetCollectorWeakPtr* m_weakPtr;

		internal unsafe FilteredWorksetCollectorWeakRef()
		{
			m_weakPtr = null;
		}

		private unsafe void deleteWeakPointer()
		{
			try
			{
				FilteredWorksetCollectorWeakPtr* ptr = m_weakPtr;
				if (ptr != (FilteredWorksetCollectorWeakPtr*)null)
				{
					// Runs only for a non-null field; the finally block below clears the field
					// whether or not kvi throws.
					void* obj = global::Module1.kvi(ptr, 1u);
				}
			}
			finally
			{
				m_weakPtr = (FilteredWorksetCollectorWeakPtr*)null;
			}
		}

		~FilteredWorksetCollectorWeakRef()
		{
			deleteWeakPointer();
		}

		/// <summary>
		/// Replaces the held weak pointer. If linking throws, the new block is deleted with the
		/// same size of 8 and the exception is rethrown. Because the old pointer was already
		/// released at the start, m_weakPtr is left null in that case.
		/// </summary>
		internal unsafe void assign(FilteredWorksetCollector* pObject)
		{
			deleteWeakPointer();
			FilteredWorksetCollectorWeakPtr* ptr = (FilteredWorksetCollectorWeakPtr*)global::Module1.@new(8uL);
			try
			{
				if (ptr != null)
				{
					ReferenceableClass* param;
					// A null pObject still gets a weak pointer, linked to a null
					// ReferenceableClass instead of a result from Module1.mdk.
					if (pObject != null)
					{
						param = global::Module1.mdk((ReferenceableClass*)pObject);
					}
					else
					{
						ReferenceableClass* ptr2 = (ReferenceableClass*)0L;
						param = ptr2;
					}
					global::Module1.mdl((ProxyLink*)ptr, param);
				}
				else
				{
					// If allocation returned null, nothing is linked and m_weakPtr is set to null
					// below.
					ptr = null;
				}
			}
			catch
			{
				global::Module1.delete(ptr, 8uL);
				throw;
			}
			m_weakPtr = ptr;
		}

		/// <summary>
		/// The weak pointer is validated before mdg reads through it, and the native result is
		/// validated before it is returned.
		/// </summary>
		internal unsafe FilteredWorksetCollector* getValidPtr()
		{
			global::Module1.validateManagedInstance(m_weakPtr);
			FilteredWorksetCollector* ptr = (FilteredWorksetCollector*)global::Module1.mdg((ProxyLink*)m_weakPtr);
			global::Module1.validateNativeInstance(ptr);
			global::System.GC.KeepAlive(this);
			return ptr;
		}

		protected virtual void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				deleteWeakPointer();
				return;
			}
			deleteWeakPointer();
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			global::System.GC.SuppressFinalize(this);
			global::System.GC.KeepAlive(this);
		}
	}
}
