/*
 * Registers a bridge creator for ICloudModelUIServerBase and defines the native wrapper type for
 * that interface. create builds the creator, and its private constructor adds it to
 * MapOfBridgeCreators keyed by typeof(ICloudModelUIServerBase). The static field keeps that
 * instance referenced.
 */
using System.Runtime.InteropServices;

namespace Autodesk.Revit.Proxy.DB
{
	internal class ICloudModelUIServerBridgeCreator : global::InterfaceBridgeCreator
	{
		private static ICloudModelUIServerBridgeCreator s_bridgeCreator;

		/// <summary>
		/// Each call builds a new creator, so the registration in the constructor runs again and
		/// the static field points to the newest instance.
		/// </summary>
		public static void create()
		{
			s_bridgeCreator = new ICloudModelUIServerBridgeCreator();
		}

		static ICloudModelUIServerBridgeCreator()
		{
		}

		private ICloudModelUIServerBridgeCreator()
		{
			global::MapOfBridgeCreators.@add(typeof(ICloudModelUIServerBase), this);
		}
	}
	internal class ICloudModelUIServerNativeWrapper : global::Autodesk.Revit.Proxy.DB.ExternalService.IExternalServerNativeWrapper, ICloudModelUIServerBase
	{
		protected virtual void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		/// <summary>
		/// ReleaseUnmanagedResources does nothing here, but overrides can add work. The base
		/// Dispose sits in finally on both paths, so it runs even if such an override throws.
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
