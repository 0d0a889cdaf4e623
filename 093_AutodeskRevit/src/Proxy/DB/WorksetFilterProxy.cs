/*
 * Proxy for a native WorksetFilter, owned through m_pOwnedObject or reached through a
 * WorksetFilterWeakRef. getValidObject prefers the owned pointer, falls back to the weak
 * reference, and throws InvalidObjectExceptionProxy when neither yields an object. Dispose
 * releases the owned filter before the weak reference, while the finalizer path releases only the
 * owned filter.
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
	internal partial class WorksetFilterProxy : IDisposable
	{
		protected readonly Autodesk.Revit.WorksetFilterWeakRef m_wpRefObject;

		protected unsafe global::WorksetFilter* m_pOwnedObject;

		public unsafe bool IsValidObject
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// An owned filter makes this true without asking the weak reference.
				bool result = m_pOwnedObject != null || m_wpRefObject.isValid();
				GC.KeepAlive(this);
				return result;
			}
		}

		protected unsafe global::WorksetFilter* getValidObject()
		{
			global::WorksetFilter* ptr = m_pOwnedObject;
			// Falls back to getValidPtr on the weak reference only when m_pOwnedObject is null.
			global::WorksetFilter* result = ((ptr != null) ? ptr : m_wpRefObject.getValidPtr());
			if (result == null)
			{
				throw new InvalidObjectExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\PersistenceDBAPI\\gensrc\\APIFilteredWorksetCollectorProxy.cpp", 629, "Autodesk::Revit::Proxy::DB::WorksetFilterProxy::getValidObject"), "Cannot access disposed object of type WorksetFilter.");
			}
			GC.KeepAlive(this);
			return result;
		}

		internal unsafe global::WorksetFilter* getNativeObjectAsWorksetFilter()
		{
			return getValidObject();
		}

		/// <summary>
		/// The finally block makes sure the weak reference is disposed even if releasing the owned
		/// filter throws. The finalizer branch does not touch that managed field.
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
