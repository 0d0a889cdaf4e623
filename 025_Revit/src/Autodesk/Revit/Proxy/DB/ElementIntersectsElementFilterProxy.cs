/*
 * Wraps a native ElementIntersectsElementFilter in the ElementIntersectsFilterProxy hierarchy. Two
 * constructors adopt an existing pointer, with or without an ownership flag, and two build one
 * through Module1.oel from an ElementProxy, optionally inverted, passing owned as true. Dispose
 * runs this class's empty ReleaseUnmanagedResources hook and then continues up the chain through
 * base.Dispose with the same flag.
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
using Autodesk.Revit.Proxy.UI.Events;
namespace Autodesk.Revit.Proxy.DB
{
    internal class ElementIntersectsElementFilterProxy : ElementIntersectsFilterProxy
    {
		#region Constructors
		/// <summary>
		/// The upcast lets the pointer reach the base constructor, which receives owned unchanged.
		/// </summary>
		internal unsafe ElementIntersectsElementFilterProxy(ElementIntersectsElementFilter* @object, [MarshalAs(UnmanagedType.U1)] bool owned) : base((ElementIntersectsFilter*)@object, owned)
		{
		}

		internal unsafe ElementIntersectsElementFilterProxy(ElementIntersectsElementFilter* @object) : base((ElementIntersectsFilter*)@object)
		{
		}

		/// <summary>
		/// A filter created here through Module1.oel is handed to the base with owned set to true,
		/// and the one-argument overload below does the same.
		/// </summary>
		internal unsafe ElementIntersectsElementFilterProxy(ElementProxy element, [MarshalAs(UnmanagedType.U1)] bool inverted) : base((ElementIntersectsFilter*)Module1.oel(element, inverted), true)
		{
		}

		internal unsafe ElementIntersectsElementFilterProxy(ElementProxy element) : base((ElementIntersectsFilter*)Module1.oel(element), true)
		{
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

		/// <summary>
		/// Empty, so the disposing and finalizing paths here differ only in which flag reaches
		/// base.Dispose.
		/// </summary>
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
					// The finally makes base.Dispose run even if the hook throws, so the base
					// cleanup is not skipped.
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
					// The finalize path mirrors the disposing one; base.Dispose receives false, so
					// the base can tell the two paths apart.
					base.Dispose(disposing);
				}
          }
		}
        #endregion
    }
}
