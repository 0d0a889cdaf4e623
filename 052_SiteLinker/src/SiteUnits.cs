using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace SiteLinker
{
    /// <summary>
    /// The units of a site file (feet unless the file says otherwise) and their conversion to the host's internal feet.
    /// </summary>
    public class SiteUnits
    {
        private static readonly Dictionary<LinearUnit, double> FeetPerUnit = new Dictionary<LinearUnit, double>
        {
            [LinearUnit.Foot] = 1.0,
            [LinearUnit.USSurveyFoot] = 1200.0 / 3937.0 / 0.3048,
            [LinearUnit.Inch] = 1.0 / 12.0,
            [LinearUnit.Mile] = 5280.0,
            [LinearUnit.Yard] = 3.0,
            [LinearUnit.Millimeter] = 0.001 / 0.3048,
            [LinearUnit.Centimeter] = 0.01 / 0.3048,
            [LinearUnit.Meter] = 1.0 / 0.3048,
            [LinearUnit.Kilometer] = 1000.0 / 0.3048,
        };

        private double m_scale = 1.0;

        public DisplayUnit DisplayUnit { get; set; } = DisplayUnit.IMPERIAL;
        public LinearUnit LinearUnit { get; set; } = LinearUnit.Foot;

        /// <summary>
        /// Takes the document's length unit for the file's values, which are that unit times scale.
        /// </summary>
        public void setUnitTypeId(ForgeTypeId unitTypeId, double scale)
        {
            m_scale = scale * UnitUtils.ConvertToInternalUnits(1.0, unitTypeId);
            LinearUnit = LinearUnit.Foot;
            DisplayUnit = UnitTypeId.Feet.Equals(unitTypeId) ? DisplayUnit.IMPERIAL : DisplayUnit.METRIC;
        }

        public XYZ ConvertToRevitInternalUnits(XYZ point)
        {
            return point * (FeetPerUnit[LinearUnit] * m_scale);
        }

        public IList<XYZ> ConvertToRevitInternalUnits(IList<XYZ> points)
        {
            return points.Select(ConvertToRevitInternalUnits).ToList();
        }
    }
}
