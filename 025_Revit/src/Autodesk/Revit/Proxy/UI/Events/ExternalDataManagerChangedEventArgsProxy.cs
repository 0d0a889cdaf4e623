/*
 * Adds a disposal layer to RevitAPISingleEventArgsProxy with no native state of its own. Dispose
 * sends the disposing flag through InternalDispose or InternalFinalize to the empty
 * ReleaseUnmanagedResources hook and then on to the base Dispose.
 */
using System;
using Autodesk.Revit;
using Proxy.Common;
using Proxy.UnmanagedProxy;
using Proxy.UnmanagedProxy.GenericProxies;
using Autodesk.Revit.Proxy.DB;
using Autodesk.Revit.Proxy.DB.Interior;
using Autodesk.Revit.Proxy.Creation.Document;
using Autodesk.Revit.Proxy.Creation.Application;
using Autodesk.Revit.Proxy.Common;
using Autodesk.Revit.Proxy.Exceptions;
using Autodesk.Revit.Proxy.DB.ExtensibleStorage.Tasks;
using Autodesk.Revit.Proxy;
using Autodesk.Revit.Proxy.DB.Analytical;
using Autodesk.Revit.Proxy.PDP;
using System.Runtime.InteropServices;
using Autodesk.Revit.Proxy.DB.Events;
using Autodesk.Revit.Proxy.DB.ExtensibleStorage;
using Autodesk.Revit.Proxy.DB.Architecture;
using Autodesk.Revit.Proxy.DB.Areas;
using Autodesk.Revit.Proxy.DB.Electrical;
using Autodesk.Revit.Proxy.DB.FabricationPart;
using Autodesk.Revit.Proxy.DB.Fabrication;
using Autodesk.Revit.Proxy.DB.Filters;
using Autodesk.Revit.Proxy.DB.Lighting;
using Autodesk.Revit.Proxy.DB.Mechanical;
using Autodesk.Revit.Proxy.DB.Plumbing;
using Autodesk.Revit.Proxy.DB.Structure;
using Autodesk.Revit.Proxy.UI;
namespace Autodesk.Revit.Proxy.UI.Events
{
    internal class ExternalDataManagerChangedEventArgsProxy : RevitAPISingleEventArgsProxy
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

		/// <summary>
		/// Empty, so the two paths here differ only in the flag passed on to base.Dispose.
		/// </summary>
		virtual internal void ReleaseUnmanagedResources([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		/// <summary>
		/// <see cref="Autodesk.Revit.DB.APIObject.Dispose(Boolean)" />
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
          // Each branch puts base.Dispose in a finally block, so if the local hook throws, the
          // base still receives the same flag and runs its cleanup before the exception
          // propagates.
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
					// Passing false here tells the base that this is the finalize-side call.
					base.Dispose(disposing);
				}
          }
		}
        #endregion
    }
}
