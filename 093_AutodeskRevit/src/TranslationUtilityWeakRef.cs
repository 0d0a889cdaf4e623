/*
 * Holds a native weak pointer to a TranslationUtility. getValidPtr returns the validated target,
 * and deleteWeakPointer, reached from the finalizer and from Dispose, releases the weak pointer
 * once by clearing the field.
 */
using System.Runtime.CompilerServices;

namespace Autodesk.Revit
{
	internal class TranslationUtilityWeakRef : global::System.IDisposable
	{
		private unsafe TranslationUtilityWeakPtr* m_weakPtr;

		/// <summary>
		/// The weak pointer is validated, read through Module1.mdg as a ProxyLink, and the native
		/// result is validated. GC.KeepAlive keeps the finalizer from releasing the weak pointer
		/// during the read.
		/// </summary>
		internal unsafe TranslationUtility* getValidPtr()
		{
			global::Module1.validateManagedInstance(m_weakPtr);
			TranslationUtility* ptr = (TranslationUtility*)global::Module1.mdg((ProxyLink*)m_weakPtr);
			global::Module1.validateNativeInstance(ptr);
			global::System.GC.KeepAlive(this);
			return ptr;
		}

		/// <summary>
		/// Calls Module1.kvk with 1u only for a non-null field. The finally block clears the field
		/// even if that call throws.
		/// </summary>
		private unsafe void deleteWeakPointer()
		{
			try
			{
				TranslationUtilityWeakPtr* ptr = m_weakPtr;
				if (ptr != (TranslationUtilityWeakPtr*)null)
				{
					void* obj = global::Module1.kvk(ptr, 1u);
				}
			}
			finally
			{
				m_weakPtr = (TranslationUtilityWeakPtr*)null;
			}
		}

		~TranslationUtilityWeakRef()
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
			// Skips the finalizer, which would otherwise find a cleared field.
			global::System.GC.SuppressFinalize(this);
			global::System.GC.KeepAlive(this);
		}
	}
}
