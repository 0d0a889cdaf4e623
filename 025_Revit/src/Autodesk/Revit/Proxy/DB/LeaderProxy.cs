/*
 * Reaches a native Leader either through an owned pointer or through a WeakPointerHandle.
 * getValidObject prefers the owned pointer, falls back to the handle and throws once neither
 * yields one, while IsValidObject applies the same order without throwing. Disposal releases only
 * the owned pointer in ReleaseUnmanagedResources, choosing between immediate release, the hospice
 * and no call by the disposing flag, Module1.uoj and Module1.uoi; the disposing path also disposes
 * the handle last.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.Proxy.Exceptions;
namespace Autodesk.Revit.Proxy.DB
{
    internal class LeaderProxy : APIObjectProxy
    {
		#region Class Data
		protected readonly Autodesk.Revit.WeakPointerHandle m_wpRefObject;
		protected unsafe Leader* m_pOwnedObject;
		#endregion

		#region Dispose

		private void InternalDispose()
		{
			this.ReleaseUnmanagedResources(true);
		}

		private void InternalFinalize()
		{
			this.ReleaseUnmanagedResources(false);
		}

		virtual internal unsafe void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			Leader* leader = m_pOwnedObject;
			if (leader != null)
			{
				if (disposing)
				{
					Module1.soo(leader);
					Module1.smz((void*)leader);
				}
				else if (Module1.uoj() != null)
				{
					DiscardedObjectsHospice* hospice = Module1.sjr(Module1.uoj());
					Module1.qbp(hospice, m_pOwnedObject);
				}
				else if (Module1.uoi())
				{
					Leader* remaining = m_pOwnedObject;
					if (remaining != null)
					{
						Module1.soo(remaining);
						Module1.smz((void*)remaining);
					}
				}
				m_pOwnedObject = null;
			}
		}

		/// <summary>
		/// <see cref="Autodesk.Revit.DB.APIObject.Dispose(Boolean)" />
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// On this path the order is local release, then base.Dispose, then the handle, each in
			// nested finally blocks so a throw in an earlier step does not skip the later ones.
			// The finalize path leaves the handle alone.
			if (disposing)
			{
				try
				{
					this.InternalDispose();
				}
				finally
				{
					try
					{
						base.Dispose(disposing);
					}
					finally
					{
						m_wpRefObject.Dispose();
					}
				}
			}
			else
			{
				try
				{
					this.InternalFinalize();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
		}
		#endregion

		public unsafe bool IsValidObject
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// An owned pointer counts as valid without consulting the handle.
				bool valid = m_pOwnedObject != null || m_wpRefObject.isValid();
				GC.KeepAlive(this);
				return valid;
			}
		}

		protected unsafe Leader* getValidObject()
		{
			Leader* leader = m_pOwnedObject;
			if (leader == null)
			{
				leader = m_wpRefObject.getValidPtr();
			}
			if (leader == null)
				throw new InvalidObjectExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\gensrc\\APILeaderProxy.cpp", 182, "Autodesk::Revit::Proxy::DB::LeaderProxy::getValidObject"), "Cannot access disposed object of type Leader.");
			GC.KeepAlive(this);
			return leader;
		}

		/// <summary>
		/// Extract internal Leader from this proxy.
		/// </summary>
		internal unsafe Leader* getNativeObjectAsLeader()
		{
			return this.getValidObject();
		}
    }
}
