/*
 * Treats two points as equal when XYZ.IsAlmostEqualTo holds, so LINQ Distinct drops near-duplicate
 * points.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FreeFormRebar
{
    /// <summary>
    /// Utility class for removing duplicates
    /// </summary>
    public class XyzEqualityComparer : IEqualityComparer<XYZ>
    {
        public bool Equals(XYZ p, XYZ q)
        {
            return p.IsAlmostEqualTo(q);
        }


        public int GetHashCode(XYZ p)
        {
            // The constant hash puts every point in one bucket, which makes Distinct compare every
            // pair through Equals.
            return 1;
        }
    }
}
