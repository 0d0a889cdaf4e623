/*
 * Holds a native NativeWeakHandle pointer, and every dispose route ends in deleteWeakPointer. That
 * method passes the pointer to Module1.pkf when it is set and nulls the field in a finally block,
 * so repeated calls make no further pkf call and a throwing pkf still leaves the field cleared.
 */
using System;
using System.Runtime.InteropServices;
namespace Autodesk.Revit
{
    internal class WeakPointerHandle : IDisposable
    {
		#region Class Data
		private unsafe NativeWeakHandle* m_weakPtr;
		#endregion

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
				NativeWeakHandle* weakPtr = m_weakPtr;
				if (weakPtr != null)
				{
					Module1.pkf(weakPtr, 1u);
				}
			}
			finally
			{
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
