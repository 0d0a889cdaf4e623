/*
 * Wraps a Revit curve with a bending radius and decides whether the curve is long enough to take
 * bends at both ends. It reads the end tangents from the curve's derivatives and gets each bend's
 * length from CurveUtils.
 */
using Autodesk.Revit.DB;
using System;

namespace FreeFormRebar
{
    public class BentCurve
    {
        private Curve m_originalCurve;
        private double m_bendingRadius;

        public Curve OriginalCurve
        {
            get { return m_originalCurve; }
            set { m_originalCurve = value; }
        }
        /// <summary>
        /// Normalized parameter 0 is the curve start and 1 its end; BasisX is the tangent there.
        /// </summary>
        public XYZ StartDirection => OriginalCurve.ComputeDerivatives(0, true).BasisX.Normalize();
        public XYZ EndDirection => OriginalCurve.ComputeDerivatives(1, true).BasisX.Normalize();

        public double Length => m_originalCurve.Length;
        public CurveType CurveType =>
                m_originalCurve is Line ? CurveType.Line :
                m_originalCurve is Arc ? CurveType.Arc : CurveType.Else;

        public bool CanBeBent(XYZ startOutDir, XYZ endOutDir)
        {
            // With no outgoing direction, the full bending radius is reserved for that end.
            var startReinfDirLen = startOutDir is null ? m_bendingRadius :
                CurveUtils.getRequiredBendingLength(startOutDir,
                StartDirection, m_bendingRadius);

            var endReinfDirLen = endOutDir is null ? m_bendingRadius :
                CurveUtils.getRequiredBendingLength(EndDirection,
                endOutDir, m_bendingRadius);
            var totalReinfLenToApply = startReinfDirLen + endReinfDirLen;
            // Example: if each bend needs 1.0, Length must exceed 2.0 plus twice the short-curve
            // tolerance.
            return Length > totalReinfLenToApply + (2.0 * DoubleUtils.ShortCurveLenghtTollerance);
        }
        public BentCurve(Curve curve, double bendingRadius)
        {
            m_originalCurve = curve;
            m_bendingRadius = bendingRadius;
        }
    }
}
