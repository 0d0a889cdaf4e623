/*
 * Holds a native NativeProxyLink pointer and turns it into an ExternalDataManagerUtils pointer on
 * request. getValidPtr checks the link, resolves it with Module1.sap and then checks the result,
 * while each dispose route ends in deleteWeakPointer.
 */
using System;
using System.Runtime.InteropServices;
namespace Autodesk.Revit
{
    internal class ExternalDataManagerUtilsHandle : IDisposable
    {
		#region Class Data
		private unsafe NativeProxyLink* m_weakPtr;
		#endregion

		/// <summary>
		/// Returns the native object referenced by this weak pointer.
		/// </summary>
		internal unsafe ExternalDataManagerUtils* getValidPtr()
		{
			Module1.validateManagedInstance((void*)m_weakPtr);
			ExternalDataManagerUtils* nativeInstance = (ExternalDataManagerUtils*)Module1.sap((ProxyLink*)m_weakPtr);
			Module1.validateNativeInstance((void*)nativeInstance);
			GC.KeepAlive(this);
			return nativeInstance;
		}

		#region Dispose

		private void InternalDispose()
		{
			this.deleteWeakPointer();
		}

		private void InternalFinalize()
		{
			this.deleteWeakPointer();
		}

		private unsafe void deleteWeakPointer()
		{
			try
			{
				NativeProxyLink* weakPtr = m_weakPtr;
				if (weakPtr != null)
				{
					Module1.pke(weakPtr, 1u);
				}
			}
			finally
			{
				// Clearing in finally drops the pointer even if Module1.pke throws, so a second
				// Dispose finds null and makes no further pke call.
				m_weakPtr = null;
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			this.deleteWeakPointer();
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
		#endregion
    }
}
