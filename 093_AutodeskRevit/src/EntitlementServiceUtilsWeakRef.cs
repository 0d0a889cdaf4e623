/*
 * Holds a native weak pointer to an EntitlementExternalServiceUtils object and returns the checked
 * raw target through getValidPtr. The finalizer and both Dispose paths release the weak pointer
 * through deleteWeakPointer. That method clears the field, so only the first call has any effect.
 */
using System.Runtime.CompilerServices;

namespace Autodesk.Revit
{
	internal class EntitlementServiceUtilsWeakRef : global::System.IDisposable
	{
		private unsafe EntitlementServiceUtilsWeakPtr* m_weakPtr;

		/// <summary>
		/// Calls Module1.kvj with 1u only when the field is non-null. The finally block clears the
		/// field even if that call throws, so a later finalizer or Dispose never passes the same
		/// pointer again.
		/// </summary>
		private unsafe void deleteWeakPointer()
		{
			try
			{
				EntitlementServiceUtilsWeakPtr* ptr = m_weakPtr;
				if (ptr != (EntitlementServiceUtilsWeakPtr*)null)
				{
					void* obj = global::Module1.kvj(ptr, 1u);
				}
			}
			finally
			{
				m_weakPtr = (EntitlementServiceUtilsWeakPtr*)null;
			}
		}

		internal unsafe EntitlementExternalServiceUtils* getValidPtr()
		{
			// Checks the weak pointer, reads the target through Module1.mdg as a ProxyLink, and
			// then checks the result. GC.KeepAlive stops this object from being finalized, and its
			// weak pointer released, before the read completes.
			global::Module1.validateManagedInstance(m_weakPtr);
			EntitlementExternalServiceUtils* ptr = (EntitlementExternalServiceUtils*)global::Module1.mdg((ProxyLink*)m_weakPtr);
			global::Module1.validateNativeInstance(ptr);
			global::System.GC.KeepAlive(this);
			return ptr;
		}

		~EntitlementServiceUtilsWeakRef()
		{
			deleteWeakPointer();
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
			// The weak pointer is already released, so the finalizer would find a null field and
			// need not run.
			global::System.GC.SuppressFinalize(this);
			global::System.GC.KeepAlive(this);
		}
	}
}
