/*
 * Wraps an element proxy that adds no native state. Its Dispose override runs the empty local hook
 * and then ElementProxy.Dispose with the same flag. The base call sits in finally, so it still
 * runs if the hook throws.
 */
using System;
using System.Runtime.InteropServices;
namespace Autodesk.Revit.Proxy.DB
{
    internal class ImageInstanceProxy : ElementProxy
    {
        #region Dispose

		private void InternalDispose()
		{
			this.ReleaseUnmanagedResources(true);
		}

		private void InternalFinalize()
		{
			this.ReleaseUnmanagedResources(false);
		}

		virtual internal void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		/// <summary>
		/// <see cref="Autodesk.Revit.DB.APIObject.Dispose(Boolean)" />
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (A_0)
			{
				try
				{
					this.InternalDispose();
				}
				finally
				{
					base.Dispose(A_0);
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
					base.Dispose(A_0);
				}
			}
		}
        #endregion
    }
}
