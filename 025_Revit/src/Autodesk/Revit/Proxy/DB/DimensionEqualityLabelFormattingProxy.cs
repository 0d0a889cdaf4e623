/*
 * Owns one native DimensionEqualityLabelFormatting pointer, either adopted from a caller or built
 * by Module1.ocy from leading spaces, prefix, label type, suffix and format options.
 * getValidObject and getNativeObjectAsDimensionEqualityLabelFormatting hand the pointer out until
 * it is released and throw afterwards. Dispose(true) and InternalFinalize both reach
 * ReleaseUnmanagedResources, which picks a release route from the disposing flag, Module1.uoj and
 * Module1.uoi and then clears the field.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.Proxy.Exceptions;
namespace Autodesk.Revit.Proxy.DB
{
    internal class DimensionEqualityLabelFormattingProxy : IDisposable
    {
		#region Class Data
		protected unsafe DimensionEqualityLabelFormatting* m_pOwnedObject;
		#endregion

		#region Constructors
		internal unsafe DimensionEqualityLabelFormattingProxy(DimensionEqualityLabelFormatting* @object)
		{
			// The field is assigned before the null check, so on a null argument it stays null
			// when the exception leaves the constructor.
			m_pOwnedObject = @object;
			if (@object == null)
				throw new ArgumentNullExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\gensrc\\APIDimensionEqualityLabelFormattingProxy.cpp", 28, "Autodesk::Revit::Proxy::DB::DimensionEqualityLabelFormattingProxy::DimensionEqualityLabelFormattingProxy"), "object");
		}

		internal unsafe DimensionEqualityLabelFormattingProxy(int leadingSpaces, string prefix, LabelTypeProxy labelType, string suffix, FormatOptionsProxy formatOptions)
		{
			// The result of Module1.ocy is stored as is; if it is null, the first getValidObject
			// call throws.
			m_pOwnedObject = Module1.ocy(leadingSpaces, prefix, labelType, suffix, formatOptions);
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
			DimensionEqualityLabelFormatting* formatting = m_pOwnedObject;
			if (formatting != null)
			{
				// With disposing true the pointer gets Module1.tzw and then Module1.skh. Otherwise
				// it goes to the hospice from Module1.sjr through Module1.puz when Module1.uoj is
				// non-null, or gets the same tzw/skh pair when Module1.uoi is true, and no call is
				// made on it when both tests fail.
				if (disposing)
				{
					Module1.tzw(formatting);
					Module1.skh((void*)formatting);
				}
				else if (Module1.uoj() != null)
				{
					DiscardedObjectsHospice* hospice = Module1.sjr(Module1.uoj());
					Module1.puz(hospice, m_pOwnedObject);
				}
				else if (Module1.uoi())
				{
					DimensionEqualityLabelFormatting* remaining = m_pOwnedObject;
					if (remaining != null)
					{
						Module1.tzw(remaining);
						Module1.skh((void*)remaining);
					}
				}
				// The field is cleared after every branch, so a repeat call, such as Dispose after
				// a release on the finalize path, finds null and returns at once.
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

		protected unsafe DimensionEqualityLabelFormatting* getValidObject()
		{
			DimensionEqualityLabelFormatting* formatting = m_pOwnedObject;
			if (formatting == null)
				throw new InvalidObjectExceptionProxy(new FunctionIdProxy("F:\\Ship26.3\\2026_px64\\Source\\Essentials\\EssentialsDBAPI\\gensrc\\APIDimensionEqualityLabelFormattingProxy.cpp", 270, "Autodesk::Revit::Proxy::DB::DimensionEqualityLabelFormattingProxy::getValidObject"), "Cannot access disposed object of type DimensionEqualityLabelFormatting.");
			return formatting;
		}

		/// <summary>
		/// Extract internal DimensionEqualityLabelFormatting from this proxy.
		/// </summary>
		internal unsafe DimensionEqualityLabelFormatting* getNativeObjectAsDimensionEqualityLabelFormatting()
		{
			return this.getValidObject();
		}
    }
}
