/*
 * Gives ElementProxy a disposal layer with no native state of its own. Dispose calls the empty
 * ReleaseUnmanagedResources hook through InternalDispose or InternalFinalize and then, in a
 * finally block, the base Dispose with the same flag, so the base cleanup runs even if the hook
 * throws.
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
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.InternalDispose();
				}
				finally
				{
					base.Dispose(disposing);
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
    }
}
