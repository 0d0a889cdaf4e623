using System;
using System.Security;
using System.Runtime.CompilerServices;
using Gardenia.AlignmentCLR;
using RVT = Autodesk.Revit;
using Autodesk.Revit.Exceptions;
using DBA = Autodesk.Revit.DB.Analysis;
using DBX = Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB.Infrastructure
{
	/// <summary>
	/// Represents basic data about an endpoint of a HorizontalCurve.
	/// </summary>
	public class HorizontalCurveEndpoint
	{
		/// <summary>
		/// Converts the CLR enumerated type into the API enumerated type.
		/// </summary>
		internal static HorizontalCurveType ToHorizontalCurveType(HCurveType hCurveType)
		{
			switch (hCurveType)
			{
				case HCurveType.kLine:
					return HorizontalCurveType.Line;
				case HCurveType.kArc:
					return HorizontalCurveType.Arc;
				case HCurveType.kSpiral:
					return HorizontalCurveType.Spiral;
				// kNone still maps to Unknown, so an endpoint with no curve on one side converts
				// without throwing.
				case HCurveType.kNone:
					return HorizontalCurveType.Unknown;
				default:
					// Any engine kind other than the four mapped above throws rather than falling
					// back to Unknown, so a new engine curve kind must get its own case here.
					throw new Autodesk.Revit.Exceptions.InvalidOperationException("Curve type not supported.");
			}
		}

		/// <summary>
		/// Station value of the endpoint
		/// </summary>
		public double Station
		{
			get;
			// Only this assembly can set the values, so callers outside it see them read-only.
			internal set;
		}

		/// <summary>
		/// The type of curve before this endpoint.
		/// </summary>
		public HorizontalCurveType PreviousCurveType
		{
			get;
			internal set;
		}

		/// <summary>
		/// The type of curve after this endpoint.
		/// </summary>
		public HorizontalCurveType NextCurveType
		{
			get;
			internal set;
		}

		/// <summary>
		/// Only this assembly can construct an endpoint.
		/// </summary>
		internal HorizontalCurveEndpoint()
		{
		}
	}
}
