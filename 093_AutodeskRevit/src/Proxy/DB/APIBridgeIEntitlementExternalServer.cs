/*
 * Registers a bridge creator for IEntitlementExternalServerBase and defines the native wrapper
 * type for that interface. create constructs the creator, whose private constructor adds it to
 * MapOfBridgeCreators under typeof(IEntitlementExternalServerBase). The static field holds the
 * instance.
 */
using System.Runtime.InteropServices;

namespace Autodesk.Revit.Proxy.DB
{
	internal class IEntitlementExternalServerBridgeCreator : global::InterfaceBridgeCreator
	{
		private static IEntitlementExternalServerBridgeCreator s_bridgeCreator;

		/// <summary>
		/// A repeated call runs the registration again with a fresh instance and overwrites
		/// s_bridgeCreator.
		/// </summary>
		public static void create()
		{
			s_bridgeCreator = new IEntitlementExternalServerBridgeCreator();
		}

		static IEntitlementExternalServerBridgeCreator()
		{
		}

		private IEntitlementExternalServerBridgeCreator()
		{
			global::MapOfBridgeCreators.@add(typeof(IEntitlementExternalServerBase), this);
		}
	}
	internal class IEntitlementExternalServerNativeWrapper : global::Autodesk.Revit.Proxy.DB.ExternalService.IExternalServerNativeWrapper, IEntitlementExternalServerBase
	{
		protected virtual void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		/// <summary>
		/// This class releases nothing itself, but a derived override of ReleaseUnmanagedResources
		/// runs first. base.Dispose is in finally, so it receives the same flag even if that
		/// override throws.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseUnmanagedResources(disposing: true);
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				try
				{
					ReleaseUnmanagedResources(disposing: false);
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
	}
}
