/*
 * Proxy for a native CloudProjectInfo, reached either as an owned pointer in m_pOwnedObject or
 * through a CloudProjectInfoWeakRef. getValidObject prefers the owned pointer and falls back to
 * the weak reference. It throws InvalidObjectExceptionProxy when neither gives an object. Dispose
 * deletes an owned object at once. The finalizer hands the object to a DiscardedObjectsHospice
 * when Module1.mij returns one, and otherwise deletes it only when Module1.mii is true.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.Proxy.Exceptions;

namespace Autodesk.Revit.Proxy
{
	internal class CloudProjectInfoProxy : Autodesk.Revit.Proxy.DB.ExternalService.IExternalDataBase, IDisposable
	{
		protected readonly Autodesk.Revit.CloudProjectInfoWeakRef m_wpRefObject;

		protected unsafe CloudProjectInfo* m_pOwnedObject;

		/// <summary>
		/// With disposing true, the owned pointer goes to mbo and then to delete with size 80. From
		/// the finalizer it goes with the hospice to kwx if mij returns one. Otherwise it is
		/// deleted only when mii is true and left untouched when mii is false. The field is cleared
		/// in every case, so a second call does nothing.
		/// </summary>
		internal virtual unsafe void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			CloudProjectInfo* ptr = m_pOwnedObject;
			if (ptr != null)
			{
				if (disposing)
				{
					CloudProjectInfo* ptr3 = ptr;
					global::Module1.mbo(ptr3);
					global::Module1.delete(ptr3, 80uL);
				}
				else if (global::Module1.mij() != null)
				{
					DiscardedObjectsHospice* ptr2 = global::Module1.mbl(global::Module1.mij());
					ptr = m_pOwnedObject;
					global::Module1.kwx(ptr2, ptr);
				}
				else if (global::Module1.mii())
				{
					ptr = m_pOwnedObject;
					CloudProjectInfo* ptr3 = ptr;
					if (ptr3 != null)
					{
						global::Module1.mbo(ptr3);
						global::Module1.delete(ptr3, 80uL);
					}
				}
				m_pOwnedObject = null;
			}
		}

		~CloudProjectInfoProxy()
		{
			ReleaseUnmanagedResources(disposing: false);
		}

		public unsafe bool IsValidObject
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Ownership short-circuits the check, so the weak reference is asked only when
				// nothing is owned.
				bool result = m_pOwnedObject != null || m_wpRefObject.isValid();
				GC.KeepAlive(this);
				return result;
			}
		}

		protected unsafe CloudProjectInfo* getValidObject()
		{
			CloudProjectInfo* ptr = m_pOwnedObject;
			// The owned pointer wins; getValidPtr on the weak reference is called only when
			// m_pOwnedObject is null.
			CloudProjectInfo* result = ((ptr != null) ? ptr : m_wpRefObject.getValidPtr());
			if (result == null)
			{
				throw new InvalidObjectExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Revit\\PersistenceDBAPI\\gensrc\\APICloudProjectInfoProxy.cpp", 302, "Autodesk::Revit::Proxy::CloudProjectInfoProxy::getValidObject"), "Cannot access disposed object of type CloudProjectInfo.");
			}
			GC.KeepAlive(this);
			return result;
		}

		internal unsafe CloudProjectInfo* getNativeObjectAsCloudProjectInfo()
		{
			return getValidObject();
		}

		/// <summary>
		/// The owned object is released first, and the finally block disposes the weak reference
		/// even if that release throws. The finalizer path leaves the weak reference alone, since
		/// it is a managed object that may already have been finalized.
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
