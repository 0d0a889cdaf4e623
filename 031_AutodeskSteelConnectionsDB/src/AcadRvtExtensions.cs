using Autodesk.AutoCAD.Geometry;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB
{
	/// <summary>
	/// Contains extension methods for converting AutoCAD Geometry to Revit Geometry structures
	/// </summary>
	internal static class AcadRvtExtensions
	{
		/// <summary>
		/// Copies the components one to one, so no unit conversion or transformation is applied to
		/// the point.
		/// </summary>
		internal static XYZ ToXYZ(this Point3d pt)
		{
			return new XYZ(pt.X, pt.Y, pt.Z);
		}

		/// <summary>
		/// Vectors map component for component like points; the result is not normalized.
		/// </summary>
		internal static XYZ ToXYZ(this Vector3d vec)
		{
			return new XYZ(vec.X, vec.Y, vec.Z);
		}
	}
}
