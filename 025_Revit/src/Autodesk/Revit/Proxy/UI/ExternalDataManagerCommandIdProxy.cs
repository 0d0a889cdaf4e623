/*
 * Identifies an external data manager command by a Guid kept in GuidEnumProxy, built from either a
 * Guid or its string form. Two identifiers are equal when their Guids are equal.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.Proxy.DB;
namespace Autodesk.Revit.Proxy.UI
{
    internal class ExternalDataManagerCommandIdProxy : GuidEnumProxy
    {
		#region Constructors/Static Fields
		internal ExternalDataManagerCommandIdProxy(string guidString) : base(guidString)
		{
		}

		internal ExternalDataManagerCommandIdProxy(Guid guid) : base(guid)
		{
		}
		#endregion
 
		#region Operators
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator ==(ExternalDataManagerCommandIdProxy first, ExternalDataManagerCommandIdProxy second)
		{
			// The cast to object makes these null checks compare references instead of re-entering
			// this operator. Two null ids are equal, and a null id never equals a non-null one.
			if (null == (object)first)
			{
				return (null == (object)second);
			}
			else if (null == (object)second)
			{
			  return false;
			}
			// Two separate instances built from the same Guid, for example one from a string and
			// one from a Guid value, compare equal.
			return (first.Guid.Equals(second.Guid));
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool operator !=(ExternalDataManagerCommandIdProxy first, ExternalDataManagerCommandIdProxy second)
		{
			// Defined as the negation of ==, so the null rules above apply here as well.
			return !(first == second);
		}
		#endregion
	}
}
