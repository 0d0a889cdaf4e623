/*
 * Owns a single native OrdinateDimSetting, either adopted from a caller, where a null pointer
 * throws ArgumentNullExceptionProxy, or created by Module1.oqg. getValidObject and
 * getNativeObjectAsOrdinateDimSetting return it until it is released and throw
 * InvalidObjectExceptionProxy afterwards. Dispose(true) and InternalFinalize both lead to
 * ReleaseUnmanagedResources, which releases or hands off the pointer and then sets the field to
 * null.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.Proxy.Exceptions;
namespace Autodesk.Revit.Proxy.DB
{
    internal class OrdinateDimensionSettingProxy : IDisposable
    {
		#region Class Data
		protected unsafe OrdinateDimSetting* m_pOwnedObject;
		#endregion

		#region Constructors
		internal unsafe OrdinateDimensionSettingProxy(OrdinateDimSetting* @object)
		{
			// The pointer is stored before the check, so on a null argument the field stays null
			// when the exception leaves the constructor.
			m_pOwnedObject = @object;
			if (@object == null)
				throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\gensrc\\APIOrdinateDimensionSettingProxy.cpp", 29, "Autodesk::Revit::Proxy::DB::OrdinateDimensionSettingProxy::OrdinateDimensionSettingProxy"), "object");
		}

		internal unsafe OrdinateDimensionSettingProxy()
		{
			m_pOwnedObject = Module1.oqg();
			GC.KeepAlive(this);
		}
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
			OrdinateDimSetting* setting = m_pOwnedObject;
			if (setting != null)
			{
				// With disposing true the pointer gets Module1.txu and then Module1.snb. Otherwise
				// it goes to the hospice from Module1.sjr(Module1.uoj()) when uoj returns
				// non-null, or gets the txu/snb pair when Module1.uoi is true, and gets no call at
				// all when both fail.
				if (disposing)
				{
					Module1.txu(setting);
					Module1.snb((void*)setting);
				}
				else if (Module1.uoj() != null)
				{
					DiscardedObjectsHospice* hospice = Module1.sjr(Module1.uoj());
					Module1.qds(hospice, m_pOwnedObject);
				}
				else if (Module1.uoi())
				{
					OrdinateDimSetting* remaining = m_pOwnedObject;
					if (remaining != null)
					{
						Module1.txu(remaining);
						Module1.snb((void*)remaining);
					}
				}
				// Nulling here makes release run once: a second Dispose finds null and returns.
				m_pOwnedObject = null;
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			this.ReleaseUnmanagedResources(disposing);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
		#endregion

		protected unsafe OrdinateDimSetting* getValidObject()
		{
			OrdinateDimSetting* setting = m_pOwnedObject;
			if (setting == null)
				throw new InvalidObjectExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\gensrc\\APIOrdinateDimensionSettingProxy.cpp", 295, "Autodesk::Revit::Proxy::DB::OrdinateDimensionSettingProxy::getValidObject"), "Cannot access disposed object of type OrdinateDimSetting.");
			return setting;
		}

		/// <summary>
		/// Extract internal OrdinateDimSetting from this proxy.
		/// </summary>
		internal unsafe OrdinateDimSetting* getNativeObjectAsOrdinateDimSetting()
		{
			return this.getValidObject();
		}
    }
}
