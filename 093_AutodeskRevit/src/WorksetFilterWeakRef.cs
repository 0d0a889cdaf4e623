/*
 * Holds a native weak pointer to a WorksetFilter and releases it through deleteWeakPointer from
 * the finalizer or from Dispose. Clearing the field makes every call after the first do nothing.
 */
using Autodesk.Revit.DB.ModelsService.LATypes;
using Autodesk.Revit.Proxy;
using Autodesk.Revit.Proxy.DB.ModelsService;
using System.Runtime.CompilerServices;

namespace Autodesk.Revit
{
	internal class WorksetFilterWeakRef : global::System.IDisposable
	{
		private unsafe WorksetFilterWeakPtr* m_weakPtr;

		/// <summary>
		/// Module1.kvh is called with 1u only when a pointer is held. The finally block clears the
		/// field whether or not kvh throws.
		/// </summary>
		private unsafe void deleteWeakPointer()
		{
			try
			{
				WorksetFilterWeakPtr* ptr = m_weakPtr;
				if (ptr != (WorksetFilterWeakPtr*)null)
				{
					void* obj = global::Module1.kvh(ptr, 1u);
				}
			}
			finally
			{
				m_weakPtr = (WorksetFilterWeakPtr*)null;
			}
		}

		~WorksetFilterWeakRef()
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
			// Release has already happened through Dispose(true), so the finalizer is not needed.
			global::System.GC.SuppressFinalize(this);
			global::System.GC.KeepAlive(this);
		}
	}
}
